/*
 * Data for a full card item, built from one of three sources: an existing card list item, a UI
 * card instance, or a bare card asset. Each constructor asserts that its source is not null and
 * fills cardAsset, leaving the fields that its source cannot supply null. The asset-only
 * constructor also wraps the asset in a new UICardInstance.
 */
using UnityEngine;

public class CardFullItemData : Gfx2DListItemData
{
	public CardListItem cardListItem;

	public UICardInstance cardUIInst;

	public CardInstance cardInst;

	public CardAsset cardAsset;

	public EntityListItemData.OwnerType ownerType;
	
	public CardFullItemData(CardListItem cardListItem_, EntityListItemData.OwnerType ownerType_ = EntityListItemData.OwnerType.NONE) 
	{
		Util.Assert(cardListItem_ != null);
		cardListItem = cardListItem_;

        CardListItemData cardListItemData = cardListItem.data as CardListItemData;
        // NONE means inherit: passing NONE with a list item whose data has HAND yields HAND, while
        // any other value overrides the list item's owner type.
        ownerType = (ownerType_ == EntityListItemData.OwnerType.NONE ? cardListItemData.ownerType : ownerType_);

		cardUIInst = null;
		cardInst = (cardListItem.data as CardListItemData).cardInst;
		cardAsset = cardInst.asset;
	}
	
	public CardFullItemData(UICardInstance cardUIInst_, EntityListItemData.OwnerType ownerType_) 
	{
		Util.Assert(cardUIInst_ != null);

		cardListItem = null;
		
		cardUIInst = cardUIInst_;
		ownerType = ownerType_;
	
		cardInst = null;
		cardAsset = cardUIInst.asset;
	}
	
	public CardFullItemData(CardAsset cardAsset_, EntityListItemData.OwnerType ownerType_) 
	{
		Util.Assert(cardAsset_ != null);
		
		ownerType = ownerType_;

		cardListItem = null;

		cardUIInst = new UICardInstance();
		cardUIInst.asset = cardAsset_;
	
		cardInst = null;
		cardAsset = cardAsset_;
	}
}
