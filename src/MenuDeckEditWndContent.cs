/*
 * Runs the deck editor window. On open it picks a tutorial stage by whether the deck is new (id
 * -1), limits the collection to the first character's class plus neutrals, and sets up the deck
 * list and the collection page. Drags between the two lists go through OnTargetModified, which
 * reskins the dragged item, and OnTargetDropped, which adds or removes a card. Each change updates
 * the counter, the badges and the Done-button tint. Done saves through
 * CardMetaManager.CompleteEditDeck, whose callback stores the server id and moves on; Back either
 * asks to discard changes or leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using MelmeVio.Utils;


public class MenuDeckEditWndContent : MenuWindowContent
{
    public  CardInfoAsset     cardInfoAsset;

    public CardsCollectionCommon         cardsCollectionCommon;
    public Gfx2DRect                     holderForNormalCardDrag;
    public Gfx2DRect                     holderForDeckEditCardDrag;
    public DeckEditCardsList             deckEditCardsList;
    public CardsCollectionCommonPage     cardsCollectionPage;
    public Gfx2DMesh_Sprite              deckIcon;
    public Gfx2DMesh_Text                deckName;
    public Gfx2DMesh_Text                cardsCountTotalText;
    public Gfx2DMesh_Text                cardsCountText;
    /// <summary>
    /// Rebuilt on each open with the first character's class bookmark, then neutrals; the
    /// collection page is set up with only these.
    /// </summary>
    List<ClassBookmarkType>              availableClasses = new List<ClassBookmarkType>(); 
    public GenericPopupHelperLocalized   popUpsHandler;
    public Gfx2DMesh_Sprite              doneBtnSprite;
    public Gfx2DMesh_Text                tutorialTipText;
    
    MenuDeckEditWndContext               _context;

    /// <summary>
    /// Set during the Done-button tutorial step, after which every exit goes to the saga battles
    /// menu instead of a collection.
    /// </summary>
    bool                                 redirectToSaga;
    /// <summary>
    /// Invoked by SetNbOfCardsInDeck unless playAnim is false, as it is on open.
    /// </summary>
    public UnityEvent                    playCardsCountAnim;

    /// <summary>
    /// Passed to the deck info window as its rename event.
    /// </summary>
    public StringEvent                   onDeckNameChangedEvent;
    /// <summary>
    /// True while the current name differs from initialDeckName ignoring case.
    /// </summary>
    bool                                 wasDeckNameModified;

    /// <summary>
    /// Captured in InitDeckInfoWidget and restored by OnDiscardChanges.
    /// </summary>
    string                               initialDeckName;

    bool                                 isNewDeckScreenType;


    /// <summary>
    /// Fetches the context on every access, cast to MenuDeckEditWndContext.
    /// </summary>
    MenuDeckEditWndContext GetContext
    {
        get { return GetContext<MenuDeckEditWndContext>(); }
    }

    public override void OnOpen()
    {
        base.OnOpen();
        
        // An id of -1 marks a deck that has not been saved yet. Either branch starts its repeat
        // tutorial only when no menu tutorial is on screen and that step is not yet validated.
        if (GetContext.deckItem.id == -1)
        {
            isNewDeckScreenType = true;
            
            if (!TutorialManager.Instance.IsMenuTutorialOnScreen())
            {
                if (!TutorialManager.Instance.IsStepValidated(TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD))
                    TutorialManager.Instance.StartFirstStage(TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD);
            }
        }
        else
        {
            isNewDeckScreenType = false;
            
            if (!TutorialManager.Instance.IsMenuTutorialOnScreen())
            {
                if (!TutorialManager.Instance.IsStepValidated(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD))
                    TutorialManager.Instance.StartFirstStage(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD);
            }
        }

        availableClasses.Clear();
        // characters must hold at least one entry.
        var customClass = GetContext.deckItem.characters[0].cardClass.ToClassBookmark();
        availableClasses.Add(customClass);
        availableClasses.Add(ClassBookmarkType.NEUTRALS);

        // Both lists are set up before InitializeDragHoldersSize, which reads the first row of
        // each; an empty list yields a zero-size holder.
        deckEditCardsList.Setup(GetContext.deckItem, OnDeckEditTapItem);
        cardsCollectionCommon.Setup(availableClasses, cardsCollectionPage, MenuCollectionType.DECK_EDIT);

        InitializeDragHoldersSize();
        InitDeckInfoWidget();
        UpdateDoneBtnState();
        SetupTutorialTipText();
    }
    
    void InitDeckInfoWidget()
    {
        initialDeckName = GetContext.deckItem.deckName;
        deckIcon.SetSprite(cardInfoAsset.GetCardClassRepresentationSprite(GetContext.deckItem.characters[0].cardClass));
        deckName.SetText(GetContext.deckItem.deckName);
        // On open the counter is set without playing its animation.
        SetNbOfCardsInDeck(GetContext.deckItem.deckCards.Count, false);
    }

    public override void OnOpenComplete()
    {
        base.OnOpenComplete();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// Ignored while a menu tutorial or the connecting feedback is on screen. When the window
    /// manager reports deckEditMenu as first, the editor's own back flow runs; otherwise only the
    /// top window is closed.
    /// </summary>
    public override void OnKeyBackPressed()
    {
        if (!TutorialManager.Instance.IsMenuTutorialOnScreen())
        {
            if (UIManager.Instance.IsConnectingFeedbackOnScreen())
                return;
            
            if (WindowManager.Instance.IsWindowIdFirst("deckEditMenu"))
            {
                OnBackBtnPressed();
            }
            else WindowManager.Instance.CloseWindow(true);
        }
    }

    public void OnBackBtnPressed()
    {
        // Unsaved changes first ask for confirmation through the discard popup; with none, the
        // editor leaves at once.
        if (WasDeckModified())
        {
            ShowDiscardChangesPopup();
        }
        else
        {
            OnDiscardChanges();
        }
    }

    /// <summary>
    /// Compares the deck's saved cards with the working list regardless of order by sorting both by
    /// name and then using SequenceEqual. Example: a saved [B, A] and a working [A, B] count as
    /// equal. The sort reorders tempDeckCards in place, so a later UpdateDeckCards numbers slots in
    /// name order. A changed name also counts as a change.
    /// </summary>
    public bool WasDeckModified()
    {
        List<CardAsset> realDeckCards = new List<CardAsset>();
        if (GetContext.deckItem.deckCards != null)
        {
            foreach (DeckCard dc in GetContext.deckItem.deckCards)
            {
                realDeckCards.Add(dc.card);
            }
        }

        realDeckCards.Sort((card_x, card_y) => { return card_x.name.CompareTo(card_y.name); });
        deckEditCardsList.tempDeckCards.Sort((card_x, card_y) => { return card_x.name.CompareTo(card_y.name); });

        if (wasDeckNameModified || (!(realDeckCards.SequenceEqual(deckEditCardsList.tempDeckCards))))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The deck keeps the name it had when the editor opened; the editor closes before its menu
    /// opens.
    /// </summary>
    public void OnDiscardChanges(bool goToCardsMenu = false)
    {
        GetContext.deckItem.deckName = initialDeckName;
        // The saga redirect returns before CloseAllWindows, leaving the window stack to
        // OpenSagaBattlesMenuAsync.
        if (redirectToSaga)
        {
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
            return;
        }
        WindowManager.Instance.CloseAllWindows();
        // OnDoneBtnPressed with no changes passes true and lands on the card collection; Back
        // lands on the decks collection.
        if (goToCardsMenu)
            WindowManager.Instance.OpenWindow("cardCollectionMenu", true);
        else WindowManager.Instance.OpenWindow("decksCollectionMenu", true);
    }

    public void OnDoneBtnPressed()
    {
        // Validating this step first sets redirectToSaga, so every exit below, the discard path
        // included, heads to the saga battles menu.
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_DONE_BTN)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DECK_EDIT_TUT_DONE_BTN, false, true, true);
            TutorialManager.Instance.OnTutorialSequenceValidated();
            
            redirectToSaga = true;
        }
        
        // A deck that is not full only gets the popup; nothing is saved.
        if (!deckEditCardsList.isDeckFull)
            ShowInsufficientCardsPopup();
        else if (WasDeckModified())
        {
            // Raises show counts of the repeat tutorials that are not yet validated: the add-card
            // one for a new deck, and both add and remove ones for an existing deck.
            if (isNewDeckScreenType && !TutorialManager.Instance.IsStepValidated(TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD))
            {
                TutorialManager.Instance.IncrementShowCount(TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD);
                TutorialManager.Instance.OnTutorialSequenceValidated();
            }
            else if (!isNewDeckScreenType)
            {
                if (!TutorialManager.Instance.IsStepValidated(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD))
                {
                    TutorialManager.Instance.IncrementShowCount(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD);
                    TutorialManager.Instance.OnTutorialSequenceValidated();
                }
                if(!TutorialManager.Instance.IsStepValidated(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD))
                {
                    TutorialManager.Instance.IncrementShowCount(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD);
                    TutorialManager.Instance.OnTutorialSequenceValidated();
                }
                
            }
            
            // The cards are written back before the deck is registered and sent, so
            // CompleteEditDeck receives the edited list.
            deckEditCardsList.UpdateDeckCards();

            // A new deck is added to the inventory only once.
            if(!CardMetaManager.Instance.customDecks.Contains(GetContext.deckItem))
                CardMetaManager.Instance.AddDeckInInventory(GetContext.deckItem);

            CardMetaManager.Instance.CompleteEditDeck(OnCompleteEditDeckDelegate, null, GetContext.deckItem);

        }
        else OnDiscardChanges(true);
    }

    public void OnDeckEditTapItem(UICardInstance cardUIInst, bool isNewItem)
    {
        // Taps are ignored while the create-deck add-card tutorial is showing.
        if (TutorialManager.Instance.IsMenuTutorialOnScreen() && 
            TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD)
        {
            return;
        }
        // Tapping a new card refreshes its badge on the page and the collection's badges before
        // the details open.
        if (isNewItem)
        {
            cardsCollectionPage.SetupNewBadgeForVisibleCard(cardUIInst.asset);
            cardsCollectionCommon.CheckBadges();
        }

        cardsCollectionPage.OpenCardDetailsForCard(cardUIInst);
    }
    
    /// <summary>
    /// Called again after each validated step so that the tip follows the current step.
    /// </summary>
    public void SetupTutorialTipText()
    {
        if(TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD ||
           TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD)
        {
            tutorialTipText.SetText(LocalizedTextsManager.Instance.GetLocalizedText("TXT_DECK_TIP_ADD_CARD"));
        }
        else if(TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD)
        {
            tutorialTipText.SetText(LocalizedTextsManager.Instance.GetLocalizedText("TXT_DECK_TIP_REMOVE_CARD"));
        }
        else tutorialTipText.SetText(LocalizedTextsManager.Instance.GetLocalizedText("TXT_DECK_TIP_DEFAULT"));
    }

    public void OnTargetModified()
    {
        // A drag that started in the deck list and has left it is moved to the collection holder,
        // sized like a collection card, and redrawn as one. Staying inside the origin list changes
        // nothing.
        if (DeckEditCardsList.IsDraggging)
        {
            if (IsDragInDeckEditTarget())
                return;

            DragAndDropTargetClass currentTargetClass = DeckEditCardsList.CurrentTargetClass;
            DeckEditCardItemData   dragData           = DeckEditCardsList.GetDraggedItemData() as DeckEditCardItemData;
            currentTargetClass.dragItem.Rect2D.SetParent(holderForNormalCardDrag);
            currentTargetClass.dragItem.Rect2D.size = holderForNormalCardDrag.size;
            currentTargetClass.dragItem.Rect2D.position = holderForNormalCardDrag.position;
            currentTargetClass.dragItem.Rect2D.RefreshLayout();
            currentTargetClass.dragItem.SetItem(new CardsCollectionTemplateItemData(new CardFullItemData(dragData.cardUIInst, EntityListItemData.OwnerType.MAIN_COLLECTION), false, 
                null, null));
        }
        else if (MainCardsList.IsDraggging)
        {
            if (IsDragInMainTarget())
                return;

            DragAndDropTargetClass currentTargetClass = MainCardsList.CurrentTargetClass;
            CardsCollectionTemplateItemData dragData  = MainCardsList.GetDraggedItemData() as CardsCollectionTemplateItemData;
            currentTargetClass.dragItem.Rect2D.SetParent(holderForDeckEditCardDrag);
            currentTargetClass.dragItem.Rect2D.size     = holderForDeckEditCardDrag.size;
            currentTargetClass.dragItem.Rect2D.position = holderForDeckEditCardDrag.position;
            currentTargetClass.dragItem.Rect2D.RefreshLayout();
            currentTargetClass.dragItem.SetItem(new DeckEditCardItemData(dragData.fullItemData.cardUIInst, null));
        }
    }

    public void OnTargetDropped()
    {
        // Only a drop outside the origin list acts: a card dragged out of the deck is removed, and
        // a card dragged out of the collection is added.
        if (DeckEditCardsList.IsDraggging)
        {
            if (IsDragInDeckEditTarget())
                return;
            Debug.Log("Remove CARDS");
            RemoveCardFromDeck();
        }
        else if (MainCardsList.IsDraggging)
        {
            if (IsDragInMainTarget())
                return;

            AddCardInDeck();
        }
    }

    public bool IsDragInMainTarget()
    {
        return MainCardsList.DragIsInMainTarget;
    }

    public bool IsDragInDeckEditTarget()
    {
        return DeckEditCardsList.DragIsInMainTarget;
    }

    public Gfx2DListCtrlLiteDrag MainCardsList
    {
        get { return cardsCollectionPage.cardsListDraw; }
    }

    public Gfx2DListCtrlDrag     DeckEditCardsList
    {
        get { return deckEditCardsList.listCtrl; }
    }

    /// <summary>
    /// Each holder takes the size of its list's first row, or zero when the list is empty.
    /// </summary>
    public void InitializeDragHoldersSize()
    {
        holderForNormalCardDrag.size = MainCardsList.itemList.Count > 0 ? 
        MainCardsList.itemList[0].Rect2D.size : Vector2.zero;
        holderForNormalCardDrag.RefreshLayout();

        holderForDeckEditCardDrag.size = DeckEditCardsList.itemList.Count > 0 ? 
            DeckEditCardsList.itemList[0].Rect2D.size : Vector2.zero;
        holderForDeckEditCardDrag.RefreshLayout();
    }

    public void UpdateDoneBtnState()
    {
        // A full deck gets magnifier values (0, 0, 0); any other count gets (0, 1, 0).
        if(deckEditCardsList.isDeckFull)
            doneBtnSprite.SetColorMagnifierValues(0, 0, 0);
        else
            doneBtnSprite.SetColorMagnifierValues(0, 1, 0);
    }
    
    public CardAsset GetMainDraggedCardAsset()
    {
        DragAndDropTargetClass currentTargetClass = MainCardsList.CurrentTargetClass;
        CardsCollectionTemplateItemData dragData  = MainCardsList.GetDraggedItemData() as CardsCollectionTemplateItemData;
       
        // Assumes the dragged data is a CardsCollectionTemplateItemData.
        return dragData.fullItemData.cardAsset;
    }

    public CardAsset GetDeckEditDraggedCardAsset()
    {
        DragAndDropTargetClass currentTargetClass = DeckEditCardsList.CurrentTargetClass;
        DeckEditCardItemData   dragData           = DeckEditCardsList.GetDraggedItemData() as DeckEditCardItemData;
        
        return dragData.cardUIInst.asset;
    }
    

    public void AddCardInDeck()
    {
        // For a new deck only the create-deck add-card step is checked. An existing deck advances
        // either the first add-card step or its repeat, and the page is told when the whole
        // sequence has ended.
        if(GetContext.deckItem.id == -1)
        {
            if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD)
            {
                TutorialManager.Instance.ValidateStep(TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD, false, true, false);
                TutorialManager.Instance.OnTutorialSequenceValidated();
                SetupTutorialTipText();
                if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.NONE)
                    cardsCollectionPage.OnMenuTutorialSequenceFinished();
            }
        }
        else if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_ADD_CARD)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DECK_EDIT_TUT_ADD_CARD, false, true, true);
            SetupTutorialTipText();
        }
        else if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD, false, true, false);
            TutorialManager.Instance.OnTutorialSequenceValidated();
            SetupTutorialTipText();
            if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.NONE)
                cardsCollectionPage.OnMenuTutorialSequenceFinished(); 
        }
        
        CardAsset card = GetMainDraggedCardAsset();
        // Any refusal shows the deck-full popup, including one caused by a per-card copy cap.
        // AddCard itself checks CanAddCard again before adding.
        if (deckEditCardsList.CanAddCard(card))
        {
            var isNewItem = NewObjectManager.Instance.IsNewItem(NewObjectManager.Object_Type.CARD, card.id);
            if (isNewItem)
            {
                NewObjectManager.Instance.SetItemSeen(NewObjectManager.Object_Type.CARD, card.id);
                cardsCollectionPage.SetupNewBadgeForVisibleCard(card);
            }
            
            deckEditCardsList.AddCard(card);
            SetNbOfCardsInDeck(deckEditCardsList.nbOfCardsInDeck);
            // The page gets the card's new badge text and gray state after the list has changed,
            // so both reflect the new copy.
            cardsCollectionPage.UpdateCardsBadgesInDeckEdit(card, deckEditCardsList.GetBadgeTextForCard(card), deckEditCardsList.ShouldCardBeGrayedOut(card));
            UpdateDoneBtnState();
        }
        else
        {
            ShowDeckFullPopup();
        }
    }

    public void RemoveCardFromDeck()
    {
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_REMOVE_CARD)
        {
            float valueToChange = 1.0f;
            // Passes 0 as the value when idxOfAutoScrolledElem is below 4, otherwise 1.
            if (cardsCollectionPage.idxOfAutoScrolledElem < 4)
                valueToChange = 0.0f;

            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DECK_EDIT_TUT_REMOVE_CARD, false, true, true, true, valueToChange);
            SetupTutorialTipText();
            cardsCollectionPage.OnTutorialDeckEditAddCardActivated();
        }
        else if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD, false, true, false);
            TutorialManager.Instance.OnTutorialSequenceValidated();
            SetupTutorialTipText();
            cardsCollectionPage.OnTutorialDeckEditAddCardActivated();
        }
        
        // The card is removed after the tutorial steps have been validated, then the counter,
        // badge, gray state and Done tint are refreshed as in AddCardInDeck.
        var card = GetDeckEditDraggedCardAsset();
        deckEditCardsList.RemoveCard(card);
        SetNbOfCardsInDeck(deckEditCardsList.nbOfCardsInDeck);
        cardsCollectionPage.UpdateCardsBadgesInDeckEdit(card, deckEditCardsList.GetBadgeTextForCard(card), deckEditCardsList.ShouldCardBeGrayedOut(card));
        UpdateDoneBtnState();

    }

    public void OnDeckInfoIconPressed()
    {
        // The info window gets the same tempDeckCards list object, not a copy, so it works on the
        // editor's working list.
        WindowManager.Instance.OpenWindow("deckInfoMenu",  false, new MenuDeckInfoWndContext()
        {
            deckItem = GetContext.deckItem,
            tempDeckCards = deckEditCardsList.tempDeckCards, 
            onDeckNameChanged = onDeckNameChangedEvent
        });
    }

    public void SetNbOfCardsInDeck(int cardsCount, bool playAnim = true)
    {
        // The localized template's first placeholder receives maxCardsInDeck, while the separate
        // count text shows cardsCount.
        string localizedStr = LocalizedTextsManager.Instance.GetLocalizedText(cardsCountTotalText.GetComponent<LocalizedTextsComponent>().textId);
        cardsCountTotalText.SetText(String.Format(localizedStr, SystemSettings.Instance.maxCardsInDeck.ToString()));
        cardsCountText.SetText(cardsCount.ToString());
        
        if(playAnim) playCardsCountAnim.Invoke();
    }

    public void OnDeckNameChanged(string newDeckName)
    {
        // Both tests ignore case. Example: initial "Fire" and new "FIRE" clears the modified flag,
        // and the deck name is left as it is.
        if (initialDeckName.ToUpper() != newDeckName.ToUpper())
        {
            wasDeckNameModified = true;
        }
        else wasDeckNameModified = false;

        if (GetContext.deckItem.deckName.ToUpper() != newDeckName.ToUpper())
        {
            GetContext.deckItem.deckName = newDeckName;
            deckName.SetText(newDeckName);
        }
    }

    public void ShowInsufficientCardsPopup()
    {
        if (popUpsHandler != null)
        {
            // The popup gets maxCardsInDeck as its argument. Each popup is skipped when no handler
            // is assigned.
            popUpsHandler.Show("insuficient_cards", SystemSettings.Instance.maxCardsInDeck.ToString());
        }
    }

    public void ShowDeckFullPopup()
    {
        if (popUpsHandler != null)
        {
            popUpsHandler.Show("deck_full");
        }
    }

    public void ShowDiscardChangesPopup()
    {
        if (popUpsHandler != null)
        {
            popUpsHandler.Show("discard_changes");
        }
    }

    public void OnCompleteEditDeckDelegate(RequestBase _request)
    {
        // With the server part on, the response is parsed into a new helper. A parse failure is
        // only logged and leaves helper.id as constructed.
        if (SystemSettings.EnableServerPart)
        {
            RequestUserDecks requestDecks = _request as RequestUserDecks;
            string response = requestDecks.GetResponsePayload();
            RequestUserDecks.Helper helper = new RequestUserDecks.Helper();

            try
            {
                JsonUtility.FromJsonOverwrite(response, helper);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // A positive id is stored as the deck's server id, and SetDeckEditId receives the deck
            // id plus one.
            if (helper.id > 0)
            {
                CardMetaManager.Instance.SetDeckServerId(GetContext.deckItem.id, helper.id);
                CardMetaManager.Instance.SetDeckEditId(GetContext.deckItem.id, GetContext.deckItem.id + 1);
            }
            else
            {
                // Otherwise the first custom deck with server_id -1 is removed and decks are
                // synced. Navigation waits for the sync callback, and this path returns before
                // Statistics.OnDeckEdit.
                CardMetaManager.Instance.customDecks.Remove(
                    CardMetaManager.Instance.customDecks.Find(x => x.server_id == -1));
                CardMetaManager.Instance.SyncUserDecks(() =>
                {
                    if (redirectToSaga)
                    {
                        WindowManager.Instance.OpenSagaBattlesMenuAsync();
                    }
                    else OpenCardCollection();
                }); 
                return;
            }
        }
        else
        {
            // Offline, only the edit id is set, to the deck id plus one.
            CardMetaManager.Instance.SetDeckEditId(GetContext.deckItem.id, GetContext.deckItem.id+1);
        }

        Statistics.OnDeckEdit(GetContext.deckItem);
        if (redirectToSaga)
        {
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
        }
        else OpenCardCollection();
    }

    /// <summary>
    /// The card collection in place of the editor.
    /// </summary>
    void OpenCardCollection()
    {
        WindowManager.Instance.CloseAllWindows();
        WindowManager.Instance.OpenWindow("cardCollectionMenu", true);
    }
}
