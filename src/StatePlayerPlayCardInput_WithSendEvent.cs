/// <summary>
/// Side state waiting for the move of the side whose turn it is: a card chosen to play
/// (CurrentCard), an attack, or the end of the turn. Queued actions are taken one at a time once
/// the previous move is over: an attack becomes the side's attack, an end-turn press ends the turn.
/// Each entry is counted (m_inputStateEntryIndex), so a drag begun in an earlier one drops for nothing.
/// A bot moves through EnterBotRedirect; a bot move that came to nothing ends its turn.
/// </summary>
public abstract class StatePlayerPlayCardInput_WithSendEvent : StateBase
{
	protected abstract void EnterBotRedirect(StateContext stateContext);

	protected abstract void ExitBotRedirect(StateContext stateContext);

	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		PlayerLogic side = CardGameLogic.Instance.SideLogicPlayer;
		side.m_inputStateEntryIndex++;
		TutorialManager.Instance.OnStageEvent(TutorialBattle.Trigger.ON_MAIN_INPUT, side);
		if (side.IsBot())
		{
			EnterBotRedirect(stateContext);
		}
	}

	public override void OnUpdateState(StateContext stateContext)
	{
		base.OnUpdateState(stateContext);
		PlayerLogic side = CardGameLogic.Instance.SideLogicPlayer;
		if (side.CurrentCard != null || side.SideAttackEvent != null || side.m_bShouldEndTurn || !side.IsIdle())
		{
			return;
		}
		PlayerActionEvent actionEvent = side.PlayerActionEventQueue.Dequeue();
		if (actionEvent is AttackEvent)
		{
			side.SideAttackEvent = actionEvent as AttackEvent;
		}
		else if (actionEvent is ButtonPressEndTurn)
		{
			side.ManualEndTurn();
		}
		else if (side.IsBot() && (stateContext as StatePlayerPlayCardInput_RedirectInput_Context).done)
		{
			side.ManualEndTurn();
		}
	}

	public override void OnExitState(StateContext stateContext)
	{
		if (CardGameLogic.Instance.SideLogicPlayer.IsBot())
		{
			ExitBotRedirect(stateContext);
		}
		base.OnExitState(stateContext);
	}
}
