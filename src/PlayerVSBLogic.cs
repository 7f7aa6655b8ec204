/// <summary>
/// Sets up the human side in versus-bot games. Init binds to Player_1 and defaults to the level's
/// human deck. For a tutorial or adventure battle without a selectable deck, it sets the battle's
/// user deck to the first custom deck whose first character matches the class of the battle deck's
/// first character. It then uses the battle's Player_1 deck.
/// </summary>
public class PlayerVSBLogic : PlayerSymLogic {
	public override void Init() {
		var gameType = CardGameLogic.Instance.GameType;
		Util.Assert((gameType == CardGameType.VSBOT));
		Init_Base();

		SBPlayer = ScenarioBattlePlayer.Player_1;
		/* either from Level (including SkillDecks and PerkDeck)
		 * or from ScenarioBattle if any 
		 */
		var deck = LevelManager.Instance.PlayerHumanDeck;
		var battle = ScenarioManager.Instance.SelectedBattle;
		if (battle != null) {
			if( (battle.scenario.type == Scenario.Type.TUTORIAL
					||
					battle.scenario.type == Scenario.Type.ADVENTURE )
				&&
					! battle.playerSelectableDeck )
			{
				if( SBPlayer == ScenarioBattlePlayer.Player_1 ) {
					/* avoid time loss */
					battle.playerUserDeck =
						CardMetaManager.Instance.customDecks.Find(d => d.characters[0].cardClass == battle.playerDeck.characters[0].cardClass);
				}
				
				deck = battle.GetDeckForPlayer(SBPlayer);
			}
		}
		Util.Assert(deck != null);
		
		// Prioritising is requested only for adventure battles whose id the priorities table
		// flags; a missing battle, manager or table gives false through short-circuiting.
		bool prioritize = (battle != null &&
					battle.scenario.type == Scenario.Type.ADVENTURE &&
					MelmeVio.Data.StaticDataManager.Instance != null &&
					MelmeVio.Data.StaticDataManager.Instance.GetCardsPrioritiesTableData != null &&
					MelmeVio.Data.StaticDataManager.Instance.GetCardsPrioritiesTableData.PrioritizeCards(battle.id));

		InitWithDeck(deck, false, true, null, prioritize);
	}
}
