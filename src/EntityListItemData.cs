/// <summary>
/// Data of a list item showing one entity (card, character) in a given place of the game or the
/// menus. The owner type tells the views where the item is shown.
/// </summary>
public class EntityListItemData : Gfx2DListItemData
{
	public enum OwnerType
	{
		NONE = -1,
		HAND,
		INGAME,
		INGAME_ENC,
		LOCATION,
		CHARACTER,
		MULLIGAN,
		HISTORY,
		DETAILS,
		CARD_IN_HAND,
		TRANSFER_TO_HAND,
		TRANSFER_TO_INGAME,
		TRANSFER_TO_INGAME_ENC,
		TRANSFER_TO_DISCARD,
		TRANSFER_TO_DECK,
		DETAILS_WITH_INFO,
		DETAILS_WITH_INFO_WITH_ANIM,
		MAIN_COLLECTION,
		EDIT_DECK,
		COLLECTION_CARD_UNLOCK,
		UPGRADE_NO_COPIES,
		REWARDS_TUTORIAL,
		REWARDS_SCREEN,
		REWARDS_SCREEN_SUMMARY,
		REWARDS_CARD_UNLOCK,
		DAILY_DEALS_CLAIMED,
		DAILY_DEALS_SELECTABLE,
	}

	public EntityInstance entInst;
	public OwnerType ownerType;

	public EntityListItemData(EntityInstance entInst_, OwnerType ownerType_)
	{
		entInst = entInst_;
		ownerType = ownerType_;
	}

	/// <summary>
	/// The card collection screens lay their items out through their own lists, so their items do
	/// not refresh their own layout.
	/// </summary>
	public static bool IsCardOwnerOfTypeCollection(OwnerType ownerType)
	{
		return ownerType == OwnerType.MAIN_COLLECTION
			|| ownerType == OwnerType.EDIT_DECK
			|| ownerType == OwnerType.COLLECTION_CARD_UNLOCK;
	}
}
