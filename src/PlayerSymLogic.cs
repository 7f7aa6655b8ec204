using MelmeVio;
using UnityEngine;

public class PlayerSymLogic : PlayerLogic {
	/// <summary>
	/// PLAYER_SYM1 takes the level's first human deck, and any other side takes Player2HumanDeck.
	/// </summary>
	public override void Init() {
		var gameType = CardGameLogic.Instance.GameType;
		Util.Assert((gameType == CardGameType.SYMMETRICAL));
		Init_Base();

		/* get deck from Level (may include SkillDecks and PerkDeck) */
		/* fallback to Deck used by owner */
		var deck = (SideType == SideType.PLAYER_SYM1 ? LevelManager.Instance.PlayerHumanDeck : LevelManager.Instance.Player2HumanDeck);

		Util.Assert(deck != null);

		InitWithDeck(deck, false, true);
	}
}
