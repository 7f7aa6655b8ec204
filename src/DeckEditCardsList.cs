/*
 * Edits a working copy of a deck's cards and shows it as a grouped, sorted list. Setup copies the
 * deck's cards into tempDeckCards. AddCard, RemoveCard and RefreshCurrentDeck change that copy,
 * then rebuild the rows through SetupListContent, which groups copies, sorts, pads with empty
 * slots and applies tutorial input rules. CanAddCard, ShouldCardBeGrayedOut and
 * GetBadgeTextForCard check the copy against the inventory and the upgrade tables. The deck itself
 * changes only when UpdateDeckCards writes the copy back.
 */
using System;
using System.Collections.Generic;
using MelmeVio.Data;
using UnityEngine;
using UnityEngine.Events;

public class DeckEditCardsList : MonoBehaviour
{
    public Gfx2DListCtrlDrag listCtrl;
    public Gfx2DRect        holderForDragCard;

    /// <summary>
    /// Working list with one entry per copy, so duplicates are expected. It keeps insertion order
    /// until something sorts it.
    /// </summary>
    public List<CardAsset> tempDeckCards = new List<CardAsset>();

    /// <summary>
    /// Tap callback given to every filled row on each rebuild; it may be null.
    /// </summary>
    UnityAction<UICardInstance, bool> onDeckEditCardItemTap;

    /// <summary>
    /// Recomputed on each rebuild; true only when the copy count equals maxCardsInDeck exactly.
    /// </summary>
    [NonSerialized]
    public bool isDeckFull;

    [NonSerialized]
    [HideInInspector]
    public Deck deck;
    /// <summary>
    /// Total copies counted during the last rebuild, so after SetupListContent it matches
    /// tempDeckCards.Count.
    /// </summary>
    public int  nbOfCardsInDeck;

    /*--------------------------------------------------------------------------------------*/

    public void Setup(Deck deckItem, UnityAction<UICardInstance, bool> _OnTapEvent = null)
    {
        deck               = deckItem;
        onDeckEditCardItemTap = _OnTapEvent;
        // Clearing first lets Setup run again on a reused component; a null deckCards leaves the
        // working list empty.
        tempDeckCards.Clear();
        if (deckItem.deckCards != null)
        {
            foreach (DeckCard d in deckItem.deckCards)
            {
                tempDeckCards.Add(d.card);
            }
        }

        SetupListContent();
    }

    public void RefreshCurrentDeck()
    {
        bool dirty = false;

        // Each entry the owner no longer holds (count 0) follows the upgrade chain until an owned
        // card turns up. Example: A not owned, its upgrade B not owned, B's upgrade C owned, so
        // the slot becomes C. If FindAvailableCard returns null, the loop breaks and the entry
        // keeps its original card.
        for (int i = 0; i < tempDeckCards.Count; i++)
        {
            CardAsset curCard = tempDeckCards[i];
            while (MelmeVio.User.User.Instance.GetInventory.GetCardCnt(curCard) == 0)
            {
                int nextUpgrade = StaticDataManager.Instance.GetCardsTableData.GetNextUpgradeForCard(curCard);
                curCard = CardManager.Instance.FindAvailableCard(nextUpgrade);

                if(curCard == null) break;
                dirty = true;
            }

            if(curCard != null) tempDeckCards[i] = curCard;
        }

        // The list is rebuilt only when at least one entry was replaced.
        if(dirty) SetupListContent();

    }

    public void SetupListContent()
    {
        nbOfCardsInDeck = 0;

        listCtrl.Clear();

        List<UICardInstance> sortedList = new List<UICardInstance>();
        isDeckFull = tempDeckCards.Count == SystemSettings.Instance.maxCardsInDeck;

        foreach (CardAsset cardElem in tempDeckCards)
        {
            // Rows are grouped by asset name, so entries with equal names share one row and raise
            // its copy count. Example: [A, B, A] gives rows A×2 and B×1, with nbOfCardsInDeck at
            // 3.
            UICardInstance duplicate = sortedList.Find(p => { return p.GetID() == cardElem.name; });
            if (duplicate != null)
            {
                duplicate.IncrementNbOfCopies();
                nbOfCardsInDeck++;
            }
            else
            {
                duplicate = new UICardInstance();
                duplicate.InitCardAsset(cardElem);
                sortedList.Add(duplicate);
                nbOfCardsInDeck++;
            }
        }

        sortedList.Sort(CardSortHelper);
        foreach (UICardInstance entView in sortedList)
        {
            listCtrl.AddItem(new DeckEditCardItemData(entView, onDeckEditCardItemTap), false);
        }

        // Runs before FillListWithEmptySlots, which measures contentRect.height to size the
        // padding.
        listCtrl.GetComponent<Gfx2DRect>().RefreshLayout();

        FillListWithEmptySlots();

        SetupNewBadgeForCardsInDeck();
    }

    /// <summary>
    /// Adds placeholder rows (no card, no callback) so that a short deck still fills the visible
    /// mask area.
    /// </summary>
    public void FillListWithEmptySlots()
    {
        int nbOfDefaultSlots = 0;
        float contentHeight = listCtrl.contentRect.height;
        float itemHeight    = listCtrl.templateItem.Rect2D.height;
        float maskHeight    = listCtrl.maskRect.height;
        Gfx2DLayoutGroup contentLayout = listCtrl.contentRect.GetComponent<Gfx2DLayoutGroup>();
        float itemsSpacing = contentLayout.paddingSpacing;

        if (contentHeight < maskHeight)
        {
            // Counts how many more spacing-plus-row steps fit strictly under the mask height.
            // Example: content 300, spacing 10, row 100, mask 560: 410 < 560 gives 1, 520 < 560
            // gives 2, 630 stops, so 2 slots.
            for (; contentHeight + itemsSpacing + itemHeight < maskHeight;
            contentHeight += itemsSpacing + itemHeight)
            {
                nbOfDefaultSlots++;
            }
        }

        for (int i = 0; i < nbOfDefaultSlots; i++)
        {
           listCtrl.AddItem(new DeckEditCardItemData(null, null), false);
        }
        
        // On both remove-card tutorial steps the first row's tutorial component is enabled, so
        // itemList needs at least one row here. During the Done-button step every row stops taking
        // input; otherwise every row takes input.
        if(TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_REMOVE_CARD ||
           TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD)
        {
            (listCtrl.itemList[0].GetComponent<ActiveTutorialComponent>()).enabled = true;
            listCtrl.ActivateAllElementsInput();
        }
        else if(TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_DONE_BTN)
        {
            listCtrl.DeactivateAllElementsInput();
        }
        else listCtrl.ActivateAllElementsInput();
        
        // A second layout refresh happens only when placeholders were added.
        if(nbOfDefaultSlots > 0) listCtrl.GetComponent<Gfx2DRect>().RefreshLayout();
    }

    /// <summary>
    /// Sorts by cost in ascending order, then by displayName with string.CompareTo. Example: any
    /// cost-1 card comes first, then the cost-2 cards "Arrow" and "Bolt" in that order.
    /// </summary>
    public int CardSortHelper(UICardInstance x, UICardInstance y)
    {
        int result = x.Asset.cost.CompareTo(y.Asset.cost);
        if (result == 0)
            result = x.Asset.displayName.CompareTo(y.Asset.displayName);
        return result;
    }
    /*--------------------------------------------------------------------------------------*/

    public bool AddCard(CardAsset card)
    {
        if (CanAddCard(card))
        {
            tempDeckCards.Add(card);
            SetupListContent();

            return true;
        }
        else return false;
    }

    /// <summary>
    /// Passing checkDeckLimit as false skips the deck-size cap and tests only the per-card caps.
    /// When the cap is reached, the per-card tests are not run.
    /// </summary>
    public bool CanAddCard(CardAsset card, bool checkDeckLimit = true)
    {
        bool result = true;
        if (checkDeckLimit && tempDeckCards.Count >= SystemSettings.Instance.GetCardsInUserDeckLimit)
        {
            result = false;
        }
        else
        {
            int tempDeckCount = GetCurrentCardCopiesInDeck(card);
            int userDeckCount = MelmeVio.User.User.Instance.GetInventory.GetCardCnt(card);
            // The inventory cap applies only when that setting is on. With 2 owned and 2 already
            // in the deck, a third copy is refused.
            if (SystemSettings.Instance.useCardCopiesInInventarRestriction && tempDeckCount >= userDeckCount)
            {
                result = false;
            }
            
            // Independent of the setting, a card is refused once its copies equal the rarity's
            // minimum for upgrade. Example: a minimum of 3 with 3 copies in the deck gives false.
            if (tempDeckCount == StaticDataManager.Instance.GetCardsUpgradeDefaultCostTableData.GetMinimumCardsForUpgrade(card.rarity))
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Counts the entries equal to card under ==; returns 0 when there are none.
    /// </summary>
    public int GetCurrentCardCopiesInDeck(CardAsset card)
    {
        int currentCount = 0;
        for (int i = 0; i < tempDeckCards.Count; i++)
        {
            if (tempDeckCards[i] == card)
                currentCount++;
        }

        return currentCount;
    }

    /// <summary>
    /// List.Remove takes out only the first matching copy. If there is no match, nothing changes,
    /// yet the rows are still rebuilt and true is returned.
    /// </summary>
    public bool RemoveCard(CardAsset card)
    {
        tempDeckCards.Remove(card);
        SetupListContent();

        return true;
    }

    /// <summary>
    /// A card is grayed only when at least one copy is in the deck and a per-card cap blocks
    /// another; a full deck alone never grays it.
    /// </summary>
    public bool ShouldCardBeGrayedOut(CardAsset card)
    {
        if(!CanAddCard(card, false) && GetCurrentCardCopiesInDeck(card) > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Empty when the deck holds no copies. Otherwise the limit shown is the smaller of the upgrade
    /// minimum and the owned count: 2 in the deck, minimum 3 and 5 owned gives "2/3 in Deck".
    /// </summary>
    public string GetBadgeTextForCard(CardAsset card)
    {
        string result = String.Empty;

        int tempDeckCount = GetCurrentCardCopiesInDeck(card);

        if (tempDeckCount > 0)
        {
            int maxUpgradableCards = StaticDataManager.Instance.GetCardsUpgradeDefaultCostTableData.GetMinimumCardsForUpgrade(card.rarity);
            int userOwnedCount     = MelmeVio.User.User.Instance.GetInventory.GetCardCnt(card);

            result = GetCurrentCardCopiesInDeck(card) + "/" + Math.Min(maxUpgradableCards, userOwnedCount) + " in Deck";
        }

        return result;
    }

    /// <summary>
    /// Replaces deck.deckCards with the working list, giving each copy its own DeckCard. slotId is
    /// numbered from 0 in the list's current order.
    /// </summary>
    public void UpdateDeckCards()
    {
        deck.deckCards.Clear();
        int templDeckCounter = 0;
        
        foreach (CardAsset card in tempDeckCards)
        {
            deck.deckCards.Add(new DeckCard {slotId = templDeckCounter, card = card});
            templDeckCounter++;
        }
    }

    /// <summary>
    /// Marks each card in the working list as seen; a repeated card is checked again.
    /// </summary>
    public void SetupNewBadgeForCardsInDeck()
    {
        foreach (CardAsset card in tempDeckCards)
        {
            var isNewItem = NewObjectManager.Instance.IsNewItem(NewObjectManager.Object_Type.CARD, card.id);
            if (isNewItem)
            {
                NewObjectManager.Instance.SetItemSeen(NewObjectManager.Object_Type.CARD, card.id);
            }
        }
    }
}
