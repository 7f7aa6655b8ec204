/// <summary>
/// Filter button holding the card type that TypeFiltersList reports when it is selected.
/// </summary>
public class TypeFiltersItem : CardsFilterItemBase
{
    public CardType typeValue;
}
