/// <summary>
/// Carries the deck being edited into the deck editor window.
/// </summary>
public class MenuDeckEditWndContext : Gfx2DWindowContext
{
    public Deck deckItem;
}
