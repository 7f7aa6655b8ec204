/// <summary>
/// Filter button holding the rarity that RarityFiltersList reports when it is selected.
/// </summary>
public class RarityFiltersItem : CardsFilterItemBase
{
    public Rarity rarityValue;
}
