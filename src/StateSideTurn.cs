using UnityEngine;

/// <summary>
/// Side state opening a turn. The turn starts on the first update, after SideLogic.Enter has reset
/// the card machine: the turn notifier shows whose turn it is (the side waits for it), then the
/// side draws; isWaitingForEvent then stays set while its start-of-turn actions run.
/// </summary>
[CreateAssetMenu(fileName = "StateSideStartTurn", menuName = "State Machine/CardGame/Side/StateSideStartTurn")]
public class StateSideStartTurn : StateBase
{
	public override void OnUpdateState(StateContext stateContext)
	{
		base.OnUpdateState(stateContext);
		if (!stateContext.isWaitingForEvent)
		{
			stateContext.isWaitingForEvent = true;
			CardGameLogic.Instance.widget.turnNotifier.Setup(CardGameLogic.Instance.SideLogic);
			CardGameLogic.Instance.SideLogicPlayer.StartTurn();
		}
	}
}

/// <summary>
/// Side state playing the side's current card (a hand card or the hero ability) if the rules allow
/// it; the card is put away and forgotten when the state ends. isWaitingForEvent tells it was
/// played.
/// </summary>
[CreateAssetMenu(fileName = "StateSidePlayCard", menuName = "State Machine/CardGame/Side/StateSidePlayCard")]
public class StateSidePlayCard : StateBase
{
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		PlayerLogic side = CardGameLogic.Instance.SideLogicPlayer;
		CardInstance card = side.CurrentCard;
		if ((side.hand.Contains(card) || side.characters.Contains(card as CharacterInstance)) && side.CanPlayCard(card) == SideLogic.PlayCardStatus.OK)
		{
			stateContext.isWaitingForEvent = true;
			side.PlayCard(card);
		}
	}

	public override void OnExitState(StateContext stateContext)
	{
		PlayerLogic side = CardGameLogic.Instance.SideLogicPlayer;
		if (stateContext.isWaitingForEvent)
		{
			side.FinishPlayCard(side.CurrentCard);
		}
		side.CurrentCard = null;
		base.OnExitState(stateContext);
	}
}

/// <summary>
/// Side state resolving the side's attack event.
/// </summary>
[CreateAssetMenu(fileName = "StateSideAttack", menuName = "State Machine/CardGame/Side/StateSideAttack")]
public class StateSideAttack : StateBase
{
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		PlayerLogic side = CardGameLogic.Instance.SideLogicPlayer;
		side.Attack(side.SideAttackEvent);
	}

	public override void OnExitState(StateContext stateContext)
	{
		CardGameLogic.Instance.SideLogicPlayer.SideAttackEvent = null;
		base.OnExitState(stateContext);
	}
}

/// <summary>
/// Side state closing a turn: once the end-of-turn actions are over, the other side's end-of-turn
/// effects end too and the side is done (the game state then passes the turn).
/// </summary>
[CreateAssetMenu(fileName = "StateSideEndTurn", menuName = "State Machine/CardGame/Side/StateSideEndTurn")]
public class StateSideEndTurn : StateBase
{
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		CardGameLogic.Instance.SideLogicPlayer.EndTurn();
	}

	public override void OnUpdateState(StateContext stateContext)
	{
		base.OnUpdateState(stateContext);
		PlayerLogic side = CardGameLogic.Instance.SideLogicPlayer;
		if (!side.m_IsCurrentPlayerDone && side.IsIdle())
		{
			CardGameLogic.Instance.SideLogicOther.RemoveEffects(TimeScope.END_TURN);
			side.m_IsCurrentPlayerDone = true;
		}
	}
}
