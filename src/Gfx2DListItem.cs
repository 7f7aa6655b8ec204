/*
 * Base list item holding a data object and an int customData, which the drag list uses as the
 * dragged index. Its select, drag, tap, refresh and cleanup methods are virtual hooks for
 * subclasses; the base versions are empty or minimal.
 */
using UnityEngine;

public class Gfx2DListItem : Gfx2DComponent 
{
    public bool isDragged;
    public bool isDraggable = true;
    public bool isSelectable = true;
    public virtual void Select (bool bSelect)
    {
        if (data != null)
        {
            data.selected = bSelect;
        }

        // The content is refreshed even when data is null.
        RefreshContent();
    }

    public virtual void SetItem (Gfx2DListItemData itemData)
    {
        data = itemData;
        // Resets customData to -1, so a caller storing an index must do so after SetItem.
        customData = -1;
    }

    public virtual void RefreshContent()
    {
    }

    public virtual void OnStartDrag()
    {
    }
    public virtual void OnStartDrag (Vector2 orig_pos)
    {
        OnStartDrag();
    }


    public virtual void OnEndDrag()
    {
    }

    public virtual void OnTap()
    {
    }

    public virtual void OnLongPressed()
    {
    }

    public virtual void DestroyContentObjects()
    {
    }

    public virtual bool CanSelect()
    {
        return true;
    }

    public Gfx2DListItemData data
    {
        get;
        set;
    }

    public int customData
    {
        get;
        set;
    }

    public int ItemIndex
    {
        get
        {
            // -1 when no data is set.
            return data == null ? -1 : data.itemIndex;
        }
    }

    public virtual void SetMaskData(int maskId, bool bRenderMask)
    {
        Rect2D.maskId = maskId;
        // A positive maskId makes this rect a mask; 0 or less turns masking off.
        Rect2D.isMask = maskId > 0;
        Rect2D.renderMask = bRenderMask;
        Rect2D.ignoreMask = false;
    }

}
