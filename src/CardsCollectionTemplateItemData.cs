using UnityEngine.Events;

/// <summary>
/// A card of a collection list: the card's data, plus its deck edit badge and grey state and what
/// a tap on it does.
/// </summary>
public class CardsCollectionTemplateItemData : CardFullItemData
{
	public CardFullItemData fullItemData;

	public bool isGrayedOut;

	public string badgeText;

	public UnityAction<UICardInstance> onItemTap;

	public CardsCollectionTemplateItemData(CardFullItemData fullItemData_, bool isGrayedOut_, string badgeText_, UnityAction<UICardInstance> onItemTap_)
		: base(fullItemData_.cardUIInst, fullItemData_.ownerType)
	{
		this.fullItemData = fullItemData_;
		this.isGrayedOut = isGrayedOut_;
		this.badgeText = badgeText_;
		this.onItemTap = onItemTap_;
	}
}
