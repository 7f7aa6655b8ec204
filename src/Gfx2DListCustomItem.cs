/*
 * A list item with a selection rect whose disabled flag is cleared whenever new data is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gfx2DListCustomItem : Gfx2DListItem
{
    public Gfx2DRect selectionRect;

    [HideInInspector]
    public bool isDisabled { get; set; }
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        isDisabled = false;
    }
}
