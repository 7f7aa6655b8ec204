/*
 * Entering this state asks its machine instance to stop, which happens on a later update in which
 * no transition fires.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StateStopSubStateMachine", menuName = "State Machine/StateStopSubStateMachine", order = 8)]
public class StateStopSubStateMachine : StateBase
{	
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState (stateContext);
		stateContext.stateMachineInstance.m_requestStop = true;
	}
}
