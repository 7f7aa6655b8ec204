using System.Collections.Generic;

/// <summary>
/// Filter button whose selected flag is mirrored onto every listed selectable component as ON or
/// OFF.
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
            item.SetSelection(bVal ? ComponentSelectionType.ON : ComponentSelectionType.OFF);
        }

        Rect2D.RefreshLayout();
    }
}
