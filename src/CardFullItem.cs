/*
 * Full-size card list item that can always be dragged and picks its card view from the card, asset
 * and owner type. It shows the info box for the two DETAILS_WITH_INFO owner types, with or without
 * animation, and hides it otherwise. Drag start and end fire their events with this item, then
 * shift the item's zOffset by dragZOffset and undo the shift, so the two calls must come in pairs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Event that carries the dragged item to listeners of drag start and drag end.
/// </summary>
public class CardPageDragEvent : UnityEngine.Events.UnityEvent<CardFullItem> { }

public class CardFullItem : Gfx2DListItem 
{
	public CardViewSelector cardViewSelector;
    public Gfx2DRect centerAreaHolder;
    public Gfx2DRect topSide;
	public CardFullItemInfoBox cardInfoBox;

	public float dragZOffset = -20f;

	public CardPageDragEvent onStartDrag = new CardPageDragEvent();
	public CardPageDragEvent onEndDrag = new CardPageDragEvent();

	public override void SetItem(Gfx2DListItemData itemData) {
		base.SetItem(itemData);
		
		CardFullItemData cardItemData = data as CardFullItemData;
		
		CardInstance cardInst = cardItemData.cardInst;
		UICardInstance cardUIInst = cardItemData.cardUIInst;

        isDraggable =  true;

		cardViewSelector.SetCurrentView(cardItemData.cardListItem, cardItemData.cardAsset, cardItemData.ownerType, false);

		if (cardItemData.ownerType == EntityListItemData.OwnerType.DETAILS_WITH_INFO) {
			cardInfoBox.gameObject.SetActive(true);
			// Setup runs before the show event, so the box already holds this card's data when it
			// is shown.
			cardInfoBox.Setup(cardItemData);

			cardInfoBox.showInfoBoxNoAnim.Invoke();
		}
		else if (cardItemData.ownerType == EntityListItemData.OwnerType.DETAILS_WITH_INFO_WITH_ANIM) {
			cardInfoBox.gameObject.SetActive (true);
			cardInfoBox.Setup (cardItemData);

			cardInfoBox.showInfoBoxWithAnim.Invoke ();
		} else {			
			cardInfoBox.gameObject.SetActive(false);
		}
		
		// Disable the input receiver to avoid unintended selections
		GetComponent<Gfx2DInputReceiverGeneric>().enabled = false;

		// Display slot UI when required
		if(EntityListItemData.IsCardOwnerOfTypeCollection(cardItemData.ownerType) == false) {
            Rect2D.RefreshLayout();
        }
	}

	public void OnItemPressed() 
	{
		CardFullItemData cardItemData = data as CardFullItemData;

		UICardInstance uiCardInst = cardItemData.cardUIInst;
	}

	public override void OnStartDrag()
	{            
		// Listeners are notified before the offset changes and before the base drag handling runs.
		onStartDrag.Invoke(this);

		Gfx2DRect rect = GetComponent<Gfx2DRect>();

		// Raise the visual for drag item only
		rect.zOffset += dragZOffset;

		base.OnStartDrag();
	}

	public override void OnEndDrag()
	{
		onEndDrag.Invoke(this);
		
		Gfx2DRect rect = GetComponent<Gfx2DRect>();
		
		// Subtracting the same dragZOffset restores the zOffset that was in place before
		// OnStartDrag, so an end call with no matching start would shift it the other way.
		rect.zOffset -= dragZOffset;

		base.OnEndDrag();
	}
}
