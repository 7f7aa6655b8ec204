/*
 * Tracks which rarity filter button is chosen and exposes its rarity as CurrentFilter, or
 * Rarity.NONE when none is chosen. Setup clears every item and then selects the one matching the
 * initial value. SelectItem toggles the clicked item and deselects all the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class RarityFiltersList : MonoBehaviour
{
    public List<RarityFiltersItem> itemsList;

    Rarity currentFilter = Rarity.NONE;
    public Rarity CurrentFilter { get { return currentFilter; } }

    public void Setup(Rarity initialVal)
    {
        UnsellectAllItems();
        // When no item has initialVal, Find returns null and SelectItem returns early, leaving the
        // filter at NONE.
        SelectItem(itemsList.Find(a => a.rarityValue == initialVal));
    }

    public void UnsellectAllItems()
    {
        foreach (var item in itemsList)
        {
            item.SetSelection(false);
        }

        currentFilter = Rarity.NONE;
    }

    public void SelectItem(MonoBehaviour obj)
    {
        if (obj == null)
        {
            return;
        }

        var itemSelected = obj.GetComponent<RarityFiltersItem>();
        foreach (var item in itemsList)
        {
            if (item == itemSelected)
            {
                // Pressing the chosen item again deselects it and sets the filter back to NONE.
                item.SetSelection(!item.isSelected);
                if (item.isSelected)
                {
                    currentFilter = item.rarityValue;
                }
                else
                {
                    currentFilter = Rarity.NONE;
                }
            }
            else
            {
                item.SetSelection(false);
            }
        }
    }
}
