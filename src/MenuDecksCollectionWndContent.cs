using System;

public class MenuDeckItemData : Gfx2DListItemData
{
    public Deck deck;
    public Action<Deck> onItemPressed;
}

/// <summary>
/// One of the player's decks in a decks list: its name and its character's class; its button
/// reports the deck to the list's owner.
/// </summary>
public class MenuDeckItem : Gfx2DListItem
{
    public Gfx2DMesh_Text deckName;
    public Gfx2DMesh_Sprite deckIcon;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        Deck deck = ((MenuDeckItemData)itemData).deck;
        deckName.SetText(deck.deckName);
        deckIcon.SetSprite(CardViewManager.Instance.cardInfoAsset.GetCardClassRepresentationSprite(deck.characters[0].cardClass));
    }

    public void OnItemPressed()
    {
        MenuDeckItemData deckData = (MenuDeckItemData)data;
        deckData.onItemPressed(deckData.deck);
    }
}

/// <summary>
/// The player's decks ("decksCollectionMenu"), beside the card collection under the cards button:
/// a deck pressed opens in the deck editor ("deckEditMenu"); the cards button goes back to the
/// collection. Each opens as the only window, as the main menu buttons do.
/// </summary>
public class MenuDecksCollectionWndContent : MainFrameTemplateWndContent
{
    public Gfx2DListCtrlLite decksList;

    public override void OnOpen()
    {
        base.OnOpen();
        FillDecksList(decksList, OnDeckPressed);
        Rect2D.RefreshLayout();
    }

    public override void OnOpenComplete()
    {
        Setup(MainMenuItemType.MenuCards);
        base.OnOpenComplete();
    }

    public override void OnKeyBackPressed()
    {
        WindowManager.Instance.OpenSagaBattlesMenuAsync();
    }

    public void OnCardsBtnPressed()
    {
        WindowManager.Instance.CloseAllWindows();
        WindowManager.Instance.OpenWindow("cardCollectionMenu", true);
    }

    private void OnDeckPressed(Deck deck)
    {
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_CURRENT_DECK_BTN)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DECK_EDIT_TUT_CURRENT_DECK_BTN);
        }
        WindowManager.Instance.CloseAllWindows();
        WindowManager.Instance.OpenWindow("deckEditMenu", true, new MenuDeckEditWndContext() { deckItem = deck });
    }

    /// <summary>
    /// One item per custom deck of the player.
    /// </summary>
    public static void FillDecksList(Gfx2DListCtrlLite list, Action<Deck> onDeckPressed)
    {
        list.Clear();
        foreach (Deck deck in CardMetaManager.Instance.customDecks)
        {
            list.AddItem(new MenuDeckItemData() { deck = deck, onItemPressed = onDeckPressed }, false);
        }
    }
}
