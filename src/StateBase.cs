/*
 * Defines the per-state hooks and the per-run data of the state machine. A StateBase asset is
 * shared, while each running machine gives it its own StateContext, which the hooks receive and
 * reset. RuleBase only offers empty overridable hooks.
 */
using UnityEngine;

public class RuleBase : ScriptableObject
{
	public virtual void Init()
	{
	}

	public virtual void OnUpdateState()
	{
	}
}

public class StateContext
{
	public float timeline;
	public bool isWaitingForEvent;

	public StateMachineInstance stateMachineInstance;  // convenient if stateMachine and StateContext needs to communicate
                                                      //  or share something
	public StateBase originState;

	public StateContext(StateMachineInstance stateMachineInstance_, StateBase originState_)
	{
		stateMachineInstance = stateMachineInstance_;
		originState = originState_;
		// OnReset is virtual, so a subclass override runs here before the subclass constructor
		// body, while that subclass's own fields still hold their defaults.
		OnReset ();
	}

	public virtual void OnReset()
	{
		timeline = 0;
		isWaitingForEvent = false;
	}
}

public class StateBase : MultiAssetRoot
{
	public string stateName;

	protected StateMachine m_stateMachine;

	public StateMachine GetStateMachine()
	{
		return m_stateMachine;
	}

	public virtual void OnInit(StateMachine stateMachine, StateContext stateContext)
	{
		m_stateMachine = stateMachine; 
		// An empty stateName falls back to the asset name, so logs and debug output get a label.
		if (stateName.Length <= 0)
		{
			stateName = name;
		}

		stateContext.timeline = 0;
		stateContext.isWaitingForEvent = false;
	}

	// Called when this node transitions into another node
	public virtual void OnEnterState(StateContext stateContext)
	{
		stateContext.timeline = 0;
		stateContext.isWaitingForEvent = false;
	}

	// called once per frame
	public virtual void OnUpdateState(StateContext stateContext)
	{
	}

	// Called when this is the state the machine exits
	public virtual void OnExitState(StateContext stateContext)
	{
	}

	public virtual StateContext CreateContext(StateMachineInstance stateMachineInstance)
	{
		return new StateContext (stateMachineInstance, this);
	}

	protected T Context<T>(StateContext stateContext) where T : StateContext 
	{
		// A context of the wrong type becomes null in the cast, and the assert flags it before the
		// caller uses it.
		T ctx = stateContext as T;
		Util.Assert (ctx != null);
		return ctx;
	}
}
