using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The filters button of a card collection. It keeps the filters applied (ALL_FILTERS and NONE
/// meaning none) and shows the clear button while any is set.
/// </summary>
public class CardsCollectionFiltersButton : MonoBehaviour
{
	public Gfx2DWindowButton clearButton;

	[HideInInspector]
	public int manaVal = CardsCollectionCommonPage.ALL_FILTERS;

	[HideInInspector]
	public CardType typeVal = CardType.NONE;

	[HideInInspector]
	public Rarity rarityVal = Rarity.NONE;

	public void Setup(UnityEvent onClearFiltersBtnPressed)
	{
		this.clearButton.onClick = onClearFiltersBtnPressed;
		this.SetupAppliedFilters(CardsCollectionCommonPage.ALL_FILTERS, CardType.NONE, Rarity.NONE);
	}

	public void SetupAppliedFilters(int mana, CardType type, Rarity rarity)
	{
		this.manaVal = mana;
		this.typeVal = type;
		this.rarityVal = rarity;
		this.clearButton.gameObject.SetActive(mana != CardsCollectionCommonPage.ALL_FILTERS || type != CardType.NONE || rarity != Rarity.NONE);
	}
}
