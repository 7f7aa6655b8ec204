/// <summary>
/// Game: the mulligan has started and both sides have closed it.
/// </summary>
public class TransitionMulliganDone : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		CardGameLogic cardGameLogic = CardGameLogic.Instance;
		return stateContext.isWaitingForEvent && !cardGameLogic.Player1.m_ShowMulligan.Value && !cardGameLogic.Player2.m_ShowMulligan.Value && !cardGameLogic.GameTypeObject.IsPlayingEffects;
	}
}

/// <summary>
/// Game: the side whose turn it is has finished it.
/// </summary>
public class TransitionSideTurnDone : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		SideLogic side = CardGameLogic.Instance.SideLogic;
		return side.m_IsCurrentPlayerDone && !side.IsPlayingEffects;
	}
}

/// <summary>
/// Side: no card action is running and no effect is playing.
/// </summary>
public class TransitionSideIdle : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return CardGameLogic.Instance.SideLogicPlayer.IsIdle();
	}
}

/// <summary>
/// Side: a card (or the hero ability) was chosen to play.
/// </summary>
public class TransitionSideCardChosen : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return CardGameLogic.Instance.SideLogic.CurrentCard != null;
	}
}

/// <summary>
/// Side: an attack is ready.
/// </summary>
public class TransitionSideAttack : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return CardGameLogic.Instance.SideLogic.SideAttackEvent != null;
	}
}

/// <summary>
/// Side: the turn is to end.
/// </summary>
public class TransitionSideShouldEndTurn : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return CardGameLogic.Instance.SideLogicPlayer.m_bShouldEndTurn;
	}
}

/// <summary>
/// Card machine: the current action wants its target chosen by the side whose turn it is (its own
/// card), none was given beforehand, and no effect is playing.
/// </summary>
public class TransitionCardManualSelect : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		CardMachineLogic machine = CardMachineLogic.Current;
		CardActionTargetSelection targetSelection = machine.CurrentActionTargetSelection;
		SideLogic side = CardGameLogic.Instance.SideLogic;
		return targetSelection != null && targetSelection.chooseType == ChooseType.MANUAL && machine.CurrentCard.sideLogic == side
			&& side.CurrentForcedTargets.Count == 0 && !CardGameLogic.Instance.GameTypeObject.IsPlayingEffects;
	}
}

/// <summary>
/// Card machine: the target was chosen.
/// </summary>
public class TransitionCardSelectionDone : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return CardMachineLogic.Current.selection != null;
	}
}

/// <summary>
/// No effect is playing on either side.
/// </summary>
public class TransitionGameIdle : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return !CardGameLogic.Instance.GameTypeObject.IsPlayingEffects;
	}
}
