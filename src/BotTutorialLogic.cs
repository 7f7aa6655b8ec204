/// <summary>
/// Sets up the tutorial's opponent side. Init asserts a tutorial game, resets the base state and
/// binds to Player_2 of the selected scenario battle. It then builds the deck from that battle and
/// takes the opening draw count from it.
/// </summary>
public class BotTutorialLogic : BotVSBLogic {
	public override void Init() {
		var gameType = CardGameLogic.Instance.GameType;
		Util.Assert((gameType == CardGameType.TUTORIAL));
		Init_Base();

		SBPlayer = ScenarioBattlePlayer.Player_2;

		var deck = ScenarioManager.Instance.SelectedBattle.GetDeckForPlayer(SBPlayer);
		Util.Assert(deck != null);

		InitWithDeck(deck, false);

		this.m_cardsStartGameDrawCount = ScenarioManager.Instance.SelectedBattle.startDrawCards;
	}

	public override bool IsBot() {
		Util.Assert(CardGameLogic.Instance.GameType == CardGameType.TUTORIAL);
		Util.Assert(this.SideType == SideType.BOT_TUT);

		return true;
	}

	public BotDecisionPlayCard BotDecisionPlayCard {
		get {
			var BPCIns = this.gameObject.GetComponent<BotDecisionPlayCard>();
			return BPCIns;
		}
	}
}
