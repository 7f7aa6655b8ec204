/*
 * Entering this state stops its machine instance at once, so IsRunning turns false within the same
 * update.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StateSubMachineYield", menuName = "State Machine/StateSubMachineYield", order = 8)]
public class StateSubMachineYield : StateBase
{	
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState (stateContext);
		stateContext.stateMachineInstance.Stop ();
	}
}
