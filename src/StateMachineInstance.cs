/*
 * Runs one StateMachine asset: it keeps the current state entry and one StateContext per state,
 * stored at the same index as in the asset's states list. Init must run before UpdateState does
 * anything; each UpdateState ticks the current state, then fires at most one transition. Stop and
 * Pause drop the current state without exit hooks, Reset calls OnExitState first, and Resume
 * restores a paused state or restarts through Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class StateMachineInstance
{
	public StateMachine stateMachine;


	[NonSerialized]
	public StateMachine.StateData m_currentState;
	StateContext m_currentStateContext;

	List<StateContext> stateContexts;

	StateMachine.StateData m_pausedState;
	StateContext m_pausedStateContext;

	public bool IsRunning
	{
		get
		{
			return m_currentState != null;
		}
	}
	/// <summary>
	/// Set by states that want the run to end; acted on only at the end of an UpdateState call in
	/// which no transition fired.
	/// </summary>
	public bool m_requestStop;

	public void Stop()
	{
		m_currentState = null;
		m_currentStateContext = null;

		m_pausedState = null;
		m_pausedStateContext = null;

		m_requestStop = false;
	}

	public void Init()
	{
		if (stateMachine == null)
		{
			return;
		}
		m_currentState = null;
		m_pausedStateContext = null;

		m_requestStop = false;

		// Contexts are built once per instance and reused afterward, only reset on later Init
		// calls.
		if (stateContexts == null)
		{
			stateContexts = new List<StateContext> ();
			foreach (StateMachine.StateData sd in stateMachine.states)
			{
				stateContexts.Add (sd.state.CreateContext (this));
			}
		}
		else
		{
			ResetStateContexts ();
		}

		for( int i = 0; i < stateMachine.states.Count; i++ )
		{
			StateMachine.StateData sd = stateMachine.states[i];
			StateContext i_ctx = stateContexts [i];

			sd.state.OnInit (stateMachine, i_ctx);
			// The first state flagged initial wins; later flags are ignored.
			if (sd.initialState && m_currentState == null)
			{
				m_currentState = sd;
				m_currentStateContext = i_ctx;
			}
		}

		m_currentState.state.OnEnterState (m_currentStateContext);
	}

	public void Reset()
	{
		if (m_currentState != null)
		{
			Util.Assert (m_currentStateContext != null);
			m_currentState.state.OnExitState (m_currentStateContext);
			m_currentState = null;
			m_currentStateContext = null;
		}

		m_requestStop = false;

		m_pausedState = null;
		m_pausedStateContext = null;
	}

	public void UpdateState()
	{
		if (stateMachine == null)
		{
			return;
		}

		if (m_currentState != null)
		{
			Util.Assert (m_currentStateContext != null);
			m_currentState.state.OnUpdateState (m_currentStateContext);
			int nTrans = m_currentState.transitions.Count;
			for (int i = 0; i < nTrans; i++)
			{
				StateMachine.TransitionData td = m_currentState.transitions[i];
				// Example: with transitions [to B: false, to C: true], B is skipped, and the
				// machine exits this state, enters C and returns.
				bool bCond = td.transition.GetObject().OnConditionCheck(m_currentStateContext);
				if (bCond == true)
				{
					StateMachine.StateData prevState = m_currentState;
					StateContext prevStateContext = m_currentStateContext;

					m_currentState.state.OnExitState (m_currentStateContext);
					// The context comes from the same index as the target's entry, which depends
					// on the index alignment built in Init.
					int nextStateIndex = stateMachine.states.FindIndex (x => object.ReferenceEquals (x.state, td.targetState));
					m_currentState = stateMachine.states [nextStateIndex];
					m_currentStateContext = stateContexts [nextStateIndex];

					DebugUtil.Instance.state = m_currentState.state.stateName;

					m_currentState.state.OnEnterState (m_currentStateContext);
					// Returning here defers any stop request raised by the entered state to a
					// later update.
					return;
				}
			}
		}

		if (m_requestStop)
		{
			m_requestStop = false;
			Stop();
		}
	}

	// not call on exit state... think about it dude!
	public void Pause()
	{
		if (m_currentState != null)
		{
			Util.Assert (m_currentStateContext != null);
			m_pausedState = m_currentState;
			// No exit hook runs, so the context keeps its timeline and flags for Resume.
			m_currentState = null;

			m_pausedStateContext = m_currentStateContext;
			m_currentStateContext = null;
		}
	}

	// nor on enter .... do you get it?!
	public void Resume()
	{
		if (m_currentState == null)
		{
			Util.Assert (m_currentStateContext == null);
			if (m_pausedState != null)
			{
				m_currentState = m_pausedState;
				m_pausedState = null;
				m_currentStateContext = m_pausedStateContext;
				m_pausedStateContext = null;
			}
            else
            {
                Init();
            }
		}
	}

    public void ResetStateContexts()
    {
        if (stateMachine == null ||
            stateContexts == null)
        {
            return;
        }
        Util.Assert(stateContexts.Count == stateMachine.states.Count);
        stateContexts.ForEach(ctx => ctx.OnReset());
    }
}
