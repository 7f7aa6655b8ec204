using System.Collections.Generic;

/// <summary>
/// The card collection ("cardCollectionMenu"), the cards button's menu: the player's cards of every
/// class under the class bookmarks, with the filters; a tap opens a card's details. Its decks
/// button leads to the player's decks ("decksCollectionMenu"), as the only window.
/// </summary>
public class MenuCardCollectionWndContent : MainFrameTemplateWndContent
{
    public CardsCollectionCommon cardsCollectionCommon;
    public CardsCollectionCommonPage cardsCollectionPage;

    public override void OnOpen()
    {
        base.OnOpen();
        List<ClassBookmarkType> classes = new List<ClassBookmarkType>
        {
            ClassBookmarkType.AGENCY, ClassBookmarkType.UNIT, ClassBookmarkType.THE_CULT, ClassBookmarkType.CHURCH, ClassBookmarkType.NEUTRALS
        };
        cardsCollectionCommon.Setup(classes, cardsCollectionPage, MenuCollectionType.MAIN_COLLECTION);
    }

    /// <summary>
    /// Also runs when a window on top (card details, upgrade) closes: the cards and their badges
    /// follow the cards seen and upgraded there.
    /// </summary>
    public override void OnOpenComplete()
    {
        Setup(MainMenuItemType.MenuCards);
        cardsCollectionPage.OnClassChanged(cardsCollectionPage.currentClassBookmark);
        cardsCollectionCommon.CheckBadges();
        base.OnOpenComplete();
    }

    public override void OnKeyBackPressed()
    {
        WindowManager.Instance.OpenSagaBattlesMenuAsync();
    }

    public void OnDecksBtnPressed()
    {
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_GO_TO_DECKS)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DECK_EDIT_TUT_GO_TO_DECKS);
        }
        WindowManager.Instance.CloseAllWindows();
        WindowManager.Instance.OpenWindow("decksCollectionMenu", true);
    }
}
