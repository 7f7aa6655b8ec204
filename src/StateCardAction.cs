using UnityEngine;

/// <summary>
/// Card machine state taking the next action to run; with none left the machine stops.
/// </summary>
[CreateAssetMenu(fileName = "StateCardNextAction", menuName = "State Machine/CardGame/Card/StateCardNextAction")]
public class StateCardNextAction : StateBase
{
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		if (!CardMachineLogic.Current.NextAction())
		{
			stateContext.stateMachineInstance.Stop();
		}
	}
}

/// <summary>
/// Card machine state executing the current action on its selection.
/// </summary>
[CreateAssetMenu(fileName = "StateCardExecuteAction", menuName = "State Machine/CardGame/Card/StateCardExecuteAction")]
public class StateCardExecuteAction : StateBase
{
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		CardMachineLogic.Current.ExecuteCurrentAction();
	}
}
