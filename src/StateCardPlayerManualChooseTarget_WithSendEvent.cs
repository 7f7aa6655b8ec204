using System.Collections.Generic;

public class StateCardPlayerManualChooseTarget_Context : StateContext
{
	public List<UISelectable> selectables = new List<UISelectable>();

	public StateCardPlayerManualChooseTarget_Context(StateMachineInstance stateMachineInstance_, StateBase originState_)
		: base(stateMachineInstance_, originState_)
	{
	}

	public override void OnReset()
	{
		base.OnReset();
		selectables.Clear();
	}
}

/// <summary>
/// Card machine state: the current side picks the target of the current action among the
/// highlighted widgets (a tap adds it to the machine's selection). A bot picks through
/// EnterBotRedirect. With nothing to pick, the selection is left empty and the action finds no
/// target. A PvP sender reports the pick.
/// </summary>
public abstract class StateCardPlayerManualChooseTarget_WithSendEvent : StateBase
{
	protected abstract void EnterBotRedirect(List<UISelectable> selectables);

	protected abstract void ExitBotRedirect();

	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		CardMachineLogic machine = CardMachineLogic.Current;
		SideLogic side = CardGameLogic.Instance.SideLogic;
		List<UISelectable> selectables = Context<StateCardPlayerManualChooseTarget_Context>(stateContext).selectables;
		selectables.Clear();
		selectables.AddRange(CardTools.FilterSelectables(machine.CurrentActionTargetSelection, machine.CurrentCard));
		side.m_bInManualSelection = true;
		foreach (UISelectable selectable in selectables)
		{
			selectable.SetTargetType(UISelectable.Target.CARD_MACHINE_SELECTION);
			selectable.SetSelectable(true);
		}
		if (selectables.Count <= 0)
		{
			machine.selection = new CardActionSelection();
			return;
		}
		TutorialManager.Instance.OnStageEvent(TutorialBattle.Trigger.ON_MANUAL_SELECT, side, machine.CurrentCard);
		if (side.IsBot())
		{
			EnterBotRedirect(selectables);
		}
	}

	public override void OnExitState(StateContext stateContext)
	{
		CardMachineLogic machine = CardMachineLogic.Current;
		SideLogic side = CardGameLogic.Instance.SideLogic;
		List<UISelectable> selectables = Context<StateCardPlayerManualChooseTarget_Context>(stateContext).selectables;
		selectables.FindAll(s => s != null).ForEach(s => s.SetSelectable(false));
		side.m_bInManualSelection = false;
		if (selectables.Count > 0 && side.IsBot())
		{
			ExitBotRedirect();
		}
		if (machine.selection != null && !machine.selection.IsEmpty())
		{
			machine.IncPlayedActionCount();
			PVPPlayerLogic pvp = side as PVPPlayerLogic;
			if (pvp != null && pvp.Sender != null)
			{
				pvp.Sender.SendUserSelectEvent(machine.selection);
			}
		}
		base.OnExitState(stateContext);
	}

	public override StateContext CreateContext(StateMachineInstance stateMachineInstance)
	{
		return new StateCardPlayerManualChooseTarget_Context(stateMachineInstance, this);
	}
}
