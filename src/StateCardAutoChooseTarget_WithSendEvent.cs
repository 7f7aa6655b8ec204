/// <summary>
/// After the automatic target choice, a PvP sender reports a random pick so the other side replays
/// the same one.
/// </summary>
public abstract class StateCardAutoChooseTarget_WithSendEvent : StateBase
{
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		CardMachineLogic machine = CardMachineLogic.Current;
		CardActionTargetSelection targetSelection = machine.CurrentActionTargetSelection;
		PVPPlayerLogic pvp = CardGameLogic.Instance.SideLogic as PVPPlayerLogic;
		if (pvp != null && pvp.Sender != null && targetSelection != null && targetSelection.chooseType == ChooseType.RANDOM && machine.selection != null)
		{
			pvp.Sender.SendRandomSelectEvent(machine.selection);
		}
	}
}
