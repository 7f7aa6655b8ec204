using UnityEngine;

/// <summary>
/// The enlarged view of a card of the battle (a held hand card, a card the bot presents).
/// </summary>
public class CardDetailsWidget : Gfx2DComponent
{
	public CardFullItem card;

	private CardInstance shownCard;
	private bool shownFromHand;

	public CardFullItem GetCard { get { return card; } }

	/// <summary>
	/// Shows the card of the list item under sourceRect, covering targetRect.
	/// </summary>
	public void ShowCardDetails(Gfx2DRect sourceRect, Rect targetRect, Gfx2DBeveledRect frame)
	{
		CardListItem cardItem = sourceRect.GetComponent<CardListItem>();
		CardListItemData itemData = cardItem.data as CardListItemData;
		shownCard = itemData.cardInst;
		shownFromHand = itemData.ownerType == EntityListItemData.OwnerType.HAND;

		card.gameObject.SetActive(true);
		card.SetItem(new CardFullItemData(cardItem, EntityListItemData.OwnerType.DETAILS));
		card.Rect2D.size = targetRect.size;
		card.Rect2D.position = targetRect.position + new Vector2(card.Rect2D.pivot.x * targetRect.width, card.Rect2D.pivot.y * targetRect.height);
		card.Rect2D.RefreshLayout();
	}

	public bool IsDetailWidgetActive()
	{
		return card.gameObject.activeSelf;
	}

	public void OnCardDetailsOK()
	{
		shownCard = null;
		shownFromHand = false;
		card.gameObject.SetActive(false);
	}

	public void HideCardFromHandDetails()
	{
		if (shownFromHand)
			OnCardDetailsOK();
	}

	/// <summary>
	/// A card leaving the place it was shown from closes its details.
	/// </summary>
	public void CancelDetailFor(CardInstance cardInst)
	{
		if (shownCard != null && ReferenceEquals(shownCard, cardInst))
			OnCardDetailsOK();
	}
}
