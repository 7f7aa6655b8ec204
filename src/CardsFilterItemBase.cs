using System.Collections.Generic;

/// <summary>
/// Filter button whose selected flag is mirrored onto every listed selectable component as
/// SELECTED or IDLE.
/// </summary>
public class CardsFilterItemBase : Gfx2DWindowButton
{
    [UnityEngine.HideInInspector]
    public bool isSelected = false;

    public List<SelectableComponentBase> selectableComponents;

    public virtual void SetSelection(bool bVal)
    {
        isSelected = bVal;

        foreach (SelectableComponentBase item in selectableComponents)
        {
            item.SetSelection(bVal ? ComponentSelectionType.SELECTED : ComponentSelectionType.IDLE);
        }

        Rect2D.RefreshLayout();
    }
}
