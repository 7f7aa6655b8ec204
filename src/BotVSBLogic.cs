/*
 * Sets up the bot side in versus-bot games, reusing the symmetrical side setup. Init binds to
 * Player_2 and uses the level's second human deck, unless a scenario battle is selected; then that
 * battle's Player_2 deck replaces it. The decision components are looked up on the same GameObject
 * on every access.
 */
using MelmeVio;
using UnityEngine;

public class BotVSBLogic : PlayerSymLogic {
	public override bool IsBot() {
		Util.Assert(CardGameLogic.Instance.GameType == CardGameType.VSBOT);
		Util.Assert(this.SideType == SideType.BOT_VSB);

		return true;
	}

	public override void Init() {
		var gameType = CardGameLogic.Instance.GameType;
		Util.Assert((gameType == CardGameType.VSBOT));
		Init_Base();

		SBPlayer = ScenarioBattlePlayer.Player_2;

		var deck = LevelManager.Instance.Player2HumanDeck;
		if ((ScenarioManager.Instance != null) && (ScenarioManager.Instance.SelectedBattle != null)) {
			deck = ScenarioManager.Instance.SelectedBattle.GetDeckForPlayer(SBPlayer);
		}
		Util.Assert(deck != null);

		InitWithDeck(deck, false, true);
	}

	public BotDecisionPlayCard BotDecisionPlayCard {
		get {
			var BPCIns = this.gameObject.GetComponent<BotDecisionPlayCard>();
			return BPCIns;
		}
	}

	public BotDecisionMulligan BotDecisionMulligan {
		get {
			var BMIns = this.gameObject.GetComponent<BotDecisionMulligan>();
			return BMIns;
		}
	}

	/// <summary>
	/// The base exit runs first. The play-card decision's forced selectables and attack plans are
	/// then emptied, so they do not carry into the next turn.
	/// </summary>
	public override void Exit(bool isMulliganScreen = false) {
		base.Exit(isMulliganScreen);
		this.BotDecisionPlayCard.forcedSelectables.Clear();
		this.BotDecisionPlayCard.forcedAttackPlans.Clear();
	}
}
