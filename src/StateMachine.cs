/*
 * Describes a state graph as an asset: a list of states, each with ordered transitions pointing at
 * other states in the same list. It holds no runtime position; StateMachineInstance walks it and
 * keeps its contexts aligned with this list by index. Dump and Validate report on the graph
 * through Log and LogError, which print only when the state machine log setting is on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewStateMachine", menuName = "State Machine/State Machine", order = 1)]
public class StateMachine : ScriptableObject {
	[Serializable]
	public class TransitionData
    {
		public StateBase targetState;
		public SubclassPropertyTransition transition;
	}

	[Serializable]
	public class StateData
    {
		public StateBase state;
		public bool initialState;
		/// <summary>
		/// At runtime transitions are tested in list order, and the first passing condition wins.
		/// </summary>
		public List<TransitionData> transitions = null;
        public string name 
        {
            get
            {
                // Gives a label even for an entry whose state slot is empty.
                return state == null ? "(null)" : state.name;
            }
        }
	}

	public List<StateData> states;

	public void Dump()
	{
        string log = "StateMachine " + name + "\n";
		foreach (StateData sd in states)
		{
            log += " - " + sd.state.name + "\n";
			foreach (TransitionData td in sd.transitions)
			{
                log += td.transition.GetObject().GetType().Name + " -> " + td.targetState.stateName + ".\n";			
			}
		}
        Log(log);
	}
    
    /// <summary>
    /// Checks that exactly one state is flagged initial, that each transition target is non-null
    /// and present in states, and that each transition resolves to an object; every problem is
    /// logged before the final verdict.
    /// </summary>
    public void Validate()
    {
        bool hasErrors = false;
        int stateCount = states.Count;
        int initStateCptr = 0;

        for (int i = 0; i < stateCount; i++)
        {
            if (states[i] == null)
            {
                LogError("State " + i + " is null");
                hasErrors = true;
            }

            if (states[i].initialState)
            {
                initStateCptr++;
                Log("Initial State: " + (states[i] == null ? "(null)" : states[i].name) + " [" + i + "]");
            }

            int transitionCount = states[i].transitions.Count;
            for (int k = 0; k < transitionCount; k++)
            {
                if (states[i].transitions[k].targetState == null)
                {
                    LogError("State " + i + " has null target in transition " + k);
                    hasErrors = true;
                }
                else if (states.Find(x => object.ReferenceEquals(x.state, states[i].transitions[k].targetState)) == null)
                {
                    LogError("State " + i + " has target in transition " + k + " not added in the states list");
                    hasErrors = true;
                }
                
                if (states[i].transitions[k].transition.GetObject() == null)
                {
                    LogError("State " + i + " has invalid transition " + k);
                    hasErrors = true;
                }
            }
        }

        // Example: initial flags on states 0 and 2 give a count of 2 and the multiple-initial
        // error.
        if (initStateCptr < 1)
        {
            LogError("no initial state defined");
            hasErrors = true;
        }
        else if (initStateCptr > 1)
        {
            LogError("multiple initial state defined");
            hasErrors = true;
        }

        if (!hasErrors)
            Log("State machine ok");
        else
            Log("Error for machine " + name);
    }

    public static void Log(object data)
    {
        if (SystemSettings.Instance.showStateMachineLogs)
            Debug.Log(data);
    }
    
    public static void LogError(object data)
    {
        if (SystemSettings.Instance.showStateMachineLogs)
            Debug.LogError(data);
    }

	/// <summary>
	/// One-way test: true only if some entry for from has a transition targeting to; the reverse
	/// edge is not checked.
	/// </summary>
	public bool HasTransitionDirectional(StateBase from, StateBase to)
	{
		foreach (StateData sd in states)
		{
			if( sd.state != from )
			{
				continue;
			}
			foreach (TransitionData td in sd.transitions)
			{
				if( td.targetState == to )
				{
					return true;
				}
			}
		}
		return false;
	}
}
