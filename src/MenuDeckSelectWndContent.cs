using MelmeVio.User;

/// <summary>
/// The deck choice before a battle ("deckSelectMenu"): the player's decks; the deck pressed becomes
/// the default deck (the one battles use) and the popup closes, so the window below shows it.
/// </summary>
public class MenuDeckSelectWndContent : MenuWindowContent
{
    public Gfx2DListCtrlLite decksList;

    public override void OnOpen()
    {
        base.OnOpen();
        MenuDecksCollectionWndContent.FillDecksList(decksList, OnDeckPressed);
        Rect2D.RefreshLayout();
    }

    private void OnDeckPressed(Deck deck)
    {
        User.Instance.SetDefaultDeck(deck);
        WindowManager.Instance.CloseWindow(true);
    }
}
