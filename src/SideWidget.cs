using UnityEngine;

/// <summary>
/// One side's half of the table: hand, deck, discard pile, board, heroes, the spot where played
/// cards travel, the mulligan and the mana. Setup links the side's entities to these widgets, and
/// the hand's drop and hold reach the side from here.
/// </summary>
public class SideWidget : Gfx2DComponent
{
	public CardHandListCtrl hand;
	public Gfx2DRect deck;
	public Gfx2DMesh_Text deckSize;
	public Gfx2DRect deckSizeHolder;
	public Gfx2DRect discard;
	public Gfx2DMesh_Text discardSize;
	public Gfx2DListCtrlLite ingame;
	public Gfx2DListCtrlLite ingameEnc;
	public Gfx2DListCtrlLite characters;
	public Gfx2DRect transferHolder;
	public Gfx2DRect mulligan;
	public Gfx2DRect mana;
	public bool lowerTable;

	private SideLogic sideLogic;

	public CardHandListCtrl Hand { get { return hand; } }
	public Gfx2DRect Deck { get { return deck; } }

	public bool IsOnLowerTable()
	{
		return lowerTable;
	}

	public void Setup(SideLogic sideLogic_)
	{
		sideLogic = sideLogic_;

		sideLogic.hand.SetWidget(hand);
		sideLogic.ingame.SetWidget(ingame);
		sideLogic.ingameEnc.SetWidget(ingameEnc);
		sideLogic.characters.SetWidget(characters);
		sideLogic.sideEntity.SetWidget(transferHolder);
		sideLogic.deck.SetWidgets(deck, deckSize, deckSizeHolder, sideLogic.m_ShowNoOfCardsAvailableInDeck);
		sideLogic.discard.SetWidgets(discard, discardSize);
		sideLogic.m_ShowMulligan.SetWidget(mulligan);
		sideLogic.ingame.addDelegates.Add(OnCardArrived);
		sideLogic.ingameEnc.addDelegates.Add(OnCardArrived);

		// The hand outlives the battle: its events are wired once, whoever wired them before.
		hand.onDrop.RemoveListener(OnHandDrop);
		hand.onDrop.AddListener(OnHandDrop);
		hand.onSelectionChanged.RemoveListener(OnHandSelectionChanged);
		hand.onSelectionChanged.AddListener(OnHandSelectionChanged);
	}

	public void Refresh()
	{
		sideLogic.hand.Refresh();
		sideLogic.ingame.Refresh();
		sideLogic.ingameEnc.Refresh();
		sideLogic.characters.Refresh();
		sideLogic.deck.Refresh();
		sideLogic.discard.Refresh();
		sideLogic.m_ShowMulligan.Refresh();
	}

	/// <summary>
	/// A card dropped out of the hand (by the player's drag or the bot's transport) becomes the
	/// side's current card, which the turn then plays; meanwhile it waits where it was dropped. A
	/// drag begun in an earlier turn or input state drops for nothing; a card the rules refuse
	/// stays in the hand and the battle's message tells the player why, until a card is played.
	/// </summary>
	public void OnHandDrop()
	{
		CardListItemData itemData = hand.dragItem.data as CardListItemData;
		if (itemData == null || !sideLogic.IsCurrent() || sideLogic.CurrentCard != null)
			return;
		if (!sideLogic.IsBot() && (hand.lastStartActionTurn != sideLogic.CurrentTurn || hand.lastPlayerInputStateIndex != sideLogic.m_inputStateEntryIndex))
			return;

		CardInstance card = itemData.cardInst;
		SideLogic.PlayCardStatus status = sideLogic.CanPlayCard(card);
		if (status != SideLogic.PlayCardStatus.OK)
		{
			if (!sideLogic.IsBot())
				ShowMessage(CardTools.GetCannotPlayCardMesage(status, card));
			return;
		}

		if (!sideLogic.IsBot())
			ShowMessage(null);
		sideLogic.CurrentCard = card;
		Gfx2DRect dropRect = hand.dragItem.Rect2D;
		sideLogic.sideEntity.Add(card, dropRect.position, dropRect.size, EntityListItemData.OwnerType.TRANSFER_TO_INGAME);
		TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.PLAY_DROP_CARD);
	}

	/// <summary>
	/// A played card reaching the board no longer waits where it was dropped.
	/// </summary>
	void OnCardArrived(CardInstance card)
	{
		if (sideLogic.sideEntity.Contains(card))
			sideLogic.sideEntity.Remove(card);
	}

	/// <summary>
	/// A card held in the hand shows its details; letting it go hides them.
	/// </summary>
	public void OnHandSelectionChanged()
	{
		CardDetailsWidget cardDetails = CardGameLogic.Instance.widget.cardDetails;
		Gfx2DListItem selected = hand.GetSelectedItem();
		if (selected == null)
		{
			cardDetails.HideCardFromHandDetails();
			return;
		}

		cardDetails.ShowCardDetails(selected.Rect2D, cardDetails.Rect2D.GetRect(), null);
		TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.HOLD);
	}

	/// <summary>
	/// The battle's message over the table (the tutorial widget's); null hides it.
	/// </summary>
	void ShowMessage(string text)
	{
		TutorialWidget tutorial = CardGameLogic.Instance.widget.GetComponentInChildren<TutorialWidget>(true);
		tutorial.messageWidget.gameObject.SetActive(text != null);
		if (text != null)
			tutorial.message.SetText(text);
	}
}
