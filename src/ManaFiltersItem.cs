/// <summary>
/// Filter button holding the mana value that ManaFiltersList reports when it is selected.
/// </summary>
public class ManaFiltersItem : CardsFilterItemBase
{
    public int manaValue;
}
