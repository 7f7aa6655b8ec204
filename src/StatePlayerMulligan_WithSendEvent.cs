using System.Collections.Generic;

public class StateSideMulligan_Context : StateContext
{
	public List<CardInstance> offered_cards = new List<CardInstance>();

	public StateSideMulligan_Context(StateMachineInstance stateMachineInstance_, StateBase originState_)
		: base(stateMachineInstance_, originState_)
	{
	}

	public override void OnReset()
	{
		base.OnReset();
		offered_cards.Clear();
	}
}

/// <summary>
/// Game state before the first turn: both sides are dealt their mulligan cards, player 1 chooses
/// on the mulligan screen, a bot through EnterRedirectBot; a second human keeps what was dealt.
/// It starts on the first update (once the battle and its tutorial have started) and is waiting
/// from then on; a PvP sender reports the kept cards when it ends.
/// </summary>
public abstract class StatePlayerMulligan_WithSendEvent : StateBase
{
	protected abstract void EnterRedirectBot();

	protected abstract void ExitRedirectBot();

	public abstract void EnterRedirectPlayer(StateContext stateContext);

	public abstract void ExitRedirectPlayer(StateContext stateContext);

	public abstract void AddMulliganCards(PlayerLogic playerLogic);

	/// <summary>
	/// A tutorial battle shows the mulligan once an earlier tutorial battle introduced it, or when
	/// it introduces it itself (its stages then lead the player through).
	/// </summary>
	private static bool IsMulliganOn
	{
		get
		{
			if (CardGameLogic.Instance.CardGameAsset.debugDisableMulligan)
			{
				return false;
			}
			if (CardGameLogic.Instance.GameType != CardGameType.TUTORIAL)
			{
				return true;
			}
			TutorialManager tutorial = TutorialManager.Instance;
			TutorialBattle battle = tutorial.TutorialBattle;
			return tutorial.IsProgressiveFeaturePreviouslyUnlocked(TutorialManager.ProgressiveFeature.MULLIGAN)
				|| (battle != null && battle.battleTutorialFeatures != null && battle.battleTutorialFeatures.Contains(TutorialManager.ProgressiveFeature.MULLIGAN));
		}
	}

	public override void OnUpdateState(StateContext stateContext)
	{
		base.OnUpdateState(stateContext);
		if (stateContext.isWaitingForEvent)
		{
			return;
		}
		stateContext.isWaitingForEvent = true;
		PlayerLogic player1 = CardGameLogic.Instance.Player1 as PlayerLogic;
		PlayerLogic player2 = CardGameLogic.Instance.Player2 as PlayerLogic;
		player1.Enter(true);
		if (!IsMulliganOn)
		{
			return;
		}
		AddMulliganCards(player1);
		AddMulliganCards(player2);
		if (player2.IsBot())
		{
			EnterRedirectBot();
		}
		else
		{
			player2.hand.AddAll(player2.mulligan);
			player2.m_ShowMulligan.Value = false;
		}
		EnterRedirectPlayer(stateContext);
	}

	public override void OnExitState(StateContext stateContext)
	{
		PlayerLogic player1 = CardGameLogic.Instance.Player1 as PlayerLogic;
		PlayerLogic player2 = CardGameLogic.Instance.Player2 as PlayerLogic;
		if (stateContext.isWaitingForEvent && IsMulliganOn)
		{
			PVPPlayerLogic pvp = player1 as PVPPlayerLogic;
			if (pvp != null && pvp.Sender != null)
			{
				pvp.Sender.SendMulliganActionEvent(player1.mulligan);
			}
			if (player2.IsBot())
			{
				ExitRedirectBot();
			}
			else
			{
				player2.mulligan.Clear();
				player2.m_cardsDrawCount = 1;
			}
			ExitRedirectPlayer(stateContext);
		}
		if (player1.IsCurrent())
		{
			player1.Exit(true);
		}
		base.OnExitState(stateContext);
	}

	public override StateContext CreateContext(StateMachineInstance stateMachineInstance)
	{
		return new StateSideMulligan_Context(stateMachineInstance, this);
	}
}
