/// <summary>
/// Data of a list item showing a card instance of the battle.
/// </summary>
public class CardListItemData : EntityListItemData
{
	public CardListItemData(EntityInstance entInst_, OwnerType ownerType_)
		: base(entInst_, ownerType_)
	{
	}

	public CardInstance cardInst { get { return entInst as CardInstance; } }
}
