/*
 * Sets up the tutorial's human side. Init binds to Player_1 and takes the selected battle's player
 * deck. It swaps each card for its current-level card whenever the cards table returns a valid id,
 * then builds the deck, sets the opening draw count and enables every tutorial feature.
 */
using UnityEngine;

public class PlayerTutorialLogic : PlayerLogic {
	public override void Init() {
		var gameType = CardGameLogic.Instance.GameType;
		Util.Assert((gameType == CardGameType.TUTORIAL));
		Init_Base();

		SBPlayer = ScenarioBattlePlayer.Player_1;

		var deck = ScenarioManager.Instance.SelectedBattle.playerDeck;
		Util.Assert(deck != null);

		//update deck card level
		if( CardGameLogic.Instance.GameType == CardGameType.TUTORIAL)
			foreach( DeckCard deckCard in deck.deckCards )
			{
				CardAsset cardAsset = deckCard.card;
				int newCardId = MelmeVio.Data.StaticDataManager.Instance.GetCardsTableData.GetCurentLevelCardIdForCard(cardAsset);

				if( newCardId != MultiAssetRoot.INVALID_ID ) {
					deckCard.card = CardManager.Instance.FindAvailableCard(newCardId);
				}
			}

		InitWithDeck(deck, false);

		m_cardsStartGameDrawCount = ScenarioManager.Instance.SelectedBattle.startDrawCards;

		TutorialManager.Instance.EnableAllTutorialFeatures();
	}
}
