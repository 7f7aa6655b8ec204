/*
 * Tracks which mana filter button is chosen and exposes its mana value as CurrentFilter, or
 * ALL_FILTERS when none is chosen. Setup clears every item and then selects the one matching the
 * initial value. SelectItem toggles the clicked item and deselects all the others, so clicking the
 * chosen item again returns the filter to ALL_FILTERS.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManaFiltersList : MonoBehaviour
{
    public List<ManaFiltersItem> itemsList;

    int currentFilter = CardsCollectionCommonPage.ALL_FILTERS;
    public int CurrentFilter { get { return currentFilter; } }

    public void Setup(int initialVal)
    {
        UnsellectAllItems();
        // When no item has initialVal, Find returns null and SelectItem returns early, leaving
        // every item unselected.
        SelectItem(itemsList.Find(a => a.manaValue == initialVal));
    }

    public void UnsellectAllItems()
    {
        foreach (var item in itemsList)
        {
            item.SetSelection(false);
        }

        currentFilter = CardsCollectionCommonPage.ALL_FILTERS;
    }

    public void SelectItem(MonoBehaviour obj)
    {
        if (obj == null)
        {
            return;
        }

        var itemSelected = obj.GetComponent<ManaFiltersItem>();
        foreach (var item in itemsList)
        {
            if (item == itemSelected)
            {
                // This toggles rather than sets: pressing the chosen item again deselects it.
                item.SetSelection(!item.isSelected);
                if (item.isSelected)
                {
                    currentFilter = item.manaValue;
                }
                else
                {
                    currentFilter = CardsCollectionCommonPage.ALL_FILTERS;
                }
            }
            else
            {
                item.SetSelection(false);
            }
        }
    }
}
