/*
 * Tracks which card type filter button is chosen and exposes its type as CurrentFilter, or
 * CardType.NONE when none is chosen. Setup clears every item and then selects the one matching the
 * initial value. SelectItem toggles the clicked item and deselects all the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class TypeFiltersList : MonoBehaviour
{
    public List<TypeFiltersItem> itemsList;

    CardType currentFilter = CardType.NONE;
    public CardType CurrentFilter { get { return currentFilter; } }

    public void Setup(CardType initialVal)
    {
        UnsellectAllItems();
        // When no item has initialVal, Find returns null and SelectItem returns early, leaving the
        // filter at NONE.
        SelectItem(itemsList.Find(a => a.typeValue == initialVal));
    }

    public void UnsellectAllItems()
    {
        foreach (var item in itemsList)
        {
            item.SetSelection(false);
        }

        currentFilter = CardType.NONE;
    }

    public void SelectItem(MonoBehaviour obj)
    {
        if (obj == null)
        {
            return;
        }

        var itemSelected = obj.GetComponent<TypeFiltersItem>();
        foreach (var item in itemsList)
        {
            if (item == itemSelected)
            {
                // Pressing the chosen item again deselects it and sets the filter back to NONE.
                item.SetSelection(!item.isSelected);
                if (item.isSelected)
                {
                    currentFilter = item.typeValue;
                }
                else
                {
                    currentFilter = CardType.NONE;
                }
            }
            else
            {
                item.SetSelection(false);
            }
        }
    }
}
