/*
 * A paging list without dragging: it clones items from a template, keeps one selected index and
 * turns horizontal swipes into next or previous events. OnReceiveInput captures input on down and
 * releases it on up or cancelDrag. A click or long press selects the item under the point. A
 * beginDrag that is more horizontal than vertical raises onPreviousPressed for a rightward swipe
 * and onNextPressed for a leftward one. SelectItem raises onClick as well, both on a change and on
 * tapping the item already selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
[RequireComponent (typeof(Gfx2DRect))]
public class Gfx2DListPageLite : Gfx2DInputReceiverBase, IGfx2DLayoutComponent
{
	public enum ScrollMode
	{
		none,
		ascending,
		descending
	}

	public Gfx2DListItem templateItem;

    public bool itemSelection;
    public bool itemLongPress;

    public UnityEvent onTap;
    public UnityEvent onSelectionChanged;
    public UnityEvent onClick;
    public UnityEvent onLongPress;
    public UnityEvent onDrop;
    public UnityEvent onNextPressed;
    public UnityEvent onPreviousPressed;

    public bool allowNullSelection;

    public Gfx2DRect contentRect
    {
        get;
        set;
    }

    public int SelectedIndex
    {
        get;
        set;
    }

	[HideInInspector]
	public List<Gfx2DListItem> itemList;

    public void Clear()
    {        
        // Set here as well as in Start, so AddItem after Clear has a parent even before Start.
        contentRect = GetComponent<Gfx2DRect>();

		foreach(Gfx2DListItem item in itemList)
		{
			if (item != null)
			{
				Util.Destroy(item.gameObject);
			}
		}

		itemList.Clear();
		SelectedIndex = -1;
	
		if (templateItem != null)
		{
			templateItem.gameObject.SetActive(false);
		}
    }

	public void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout)
    {
		// The clone is parented to contentRect and reset by SetItem and Select(false); pass false
		// for bRefreshLayout to batch adds and refresh once.
		Gfx2DListItem listItem = Instantiate(templateItem);

		listItem.GetComponent<Gfx2DRect>().SetParent(contentRect);
		listItem.gameObject.SetActive(true);
        itemList.Add(listItem);
        listItem.SetItem(itemData);
        listItem.Select(false);

		if (bRefreshLayout)
		{
			contentRect.RefreshLayout();
		}
    }

	public void DisposeItem(int itemIdx, bool refreshLayout = true)
	{		
		Util.Assert(itemIdx >= 0 && itemIdx < itemList.Count);

		if (itemIdx < 0 || itemIdx >= itemList.Count)
		{
			return;
		}

		Gfx2DListItem listItem = itemList[itemIdx];

		itemList[itemIdx].gameObject.SetActive(false);
		itemList.RemoveAt(itemIdx);
		// Keeps the selection on the same item: with SelectedIndex 4, removing 2 gives 3, and
		// removing 4 gives -1.
		if (itemIdx == SelectedIndex)
		{
			SelectedIndex = -1;
		}
		else if (itemIdx < SelectedIndex)
		{
			--SelectedIndex;
		}
		listItem.GetComponent<Gfx2DRect>().SetParent(null);

		// Play mode defers destruction; edit mode destroys immediately.
		if (Application.isPlaying)
		{
			Destroy(listItem.gameObject);
        }
		else
		{
			DestroyImmediate(listItem.gameObject);
		}

		if (refreshLayout)
		{
			contentRect.RefreshLayout();
		}
	}

	// Use this for initialization
	void Start () 
	{
		Gfx2DInputManager.RegisterInputReceiver(this);		
        contentRect = GetComponent<Gfx2DRect>();
	}

	public Gfx2DListItemData GetSelectedItemData()
	{
		if (SelectedIndex < 0 || SelectedIndex >= itemList.Count)
		{
			return null;
		}

		return itemList[SelectedIndex].data;
	}

    public void DeactivateAllElementsInput()
	{
		foreach(Gfx2DListItem item in itemList)
		{
            item.isSelectable = false;
		}
	}

    public void ActivateElementInput(int nIndex)
    {
        itemList[nIndex].isSelectable = true;
    }


    public void SelectItem(int itemIdx, bool bNotify)
	{
        // A negative index on a non-empty list without allowNullSelection, or a non-selectable
        // item, clears the selection and returns with no event.
        if ((!allowNullSelection && itemIdx < 0 && itemList.Count > 0)
            || (itemIdx >= 0 && itemIdx < itemList.Count && !itemList[itemIdx].isSelectable))
        {
            if (SelectedIndex >= 0 && SelectedIndex < itemList.Count)
            {
                itemList[SelectedIndex].Select(false);
            }
            SelectedIndex = -1;
            return;
        }

        if (itemIdx != SelectedIndex)
		{
			if (SelectedIndex >= 0 && SelectedIndex < itemList.Count)
			{
				itemList[SelectedIndex].Select(false);
			}

			SelectedIndex = itemIdx;

			if (SelectedIndex >= 0 && SelectedIndex < itemList.Count)
			{
				itemList[SelectedIndex].Select(true);
			}

			onSelectionChanged.Invoke();
            onClick.Invoke();
        }
        else
        {
            // Tapping the selected item again raises onClick only.
            onClick.Invoke();
        }
	}

    bool m_inLongPress;

    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		switch (inputType)
		{
			case Gfx2DInputTypeEnum.down:
                m_inLongPress = false;
                Gfx2DInputManager.CaptureInput(this, this);
				break;

			case Gfx2DInputTypeEnum.cancelDrag:
                Gfx2DInputManager.ReleaseInput(this, this);
				break;

			case Gfx2DInputTypeEnum.up:
                Gfx2DInputManager.ReleaseInput(this, this);
				m_inLongPress = false;
				break;

			case Gfx2DInputTypeEnum.click:
                SelectItem(GetItemFromPos(canvasPosition), true);
				// With itemSelection on, the selected item gets OnTap; a click off every item
				// leaves SelectedIndex at -1.
				if (itemSelection && SelectedIndex != -1)
				{
					itemList[SelectedIndex].OnTap();
                }
				break;

			case Gfx2DInputTypeEnum.longPress:
                SelectItem(GetItemFromPos(canvasPosition), true);

                if (itemLongPress)
				{
					m_inLongPress = true;
					onLongPress.Invoke();
				}
				break;

			case Gfx2DInputTypeEnum.beginDrag:
                
                // After an itemLongPress long press, swipes are ignored until the next down or up.
                if(!m_inLongPress)
                {
                    if (TestHorizontalDrag(inputChannel.deltaStart)) 
                    {
                        BeginHorizontalDrag(inputChannel.startPosition, inputChannel.deltaStart);
                    }
                    else
                    {
                        BeginVerticalDrag(inputChannel.startPosition, inputChannel.deltaStart);
                    }

                }
                break;

			case Gfx2DInputTypeEnum.drag:
                
                break;

			case Gfx2DInputTypeEnum.endDrag:                
				break;
		}

		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}

	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return true;
	}

	public int GetItemFromPos(Vector2 pos)
	{
		Rect2D.UpdateFromTransformRecursive();

		for (int idx = 0, itemCount = itemList.Count; idx < itemCount; ++idx)
		{
			if (itemList[idx].GetComponent<Gfx2DRect>().IsCanvasPointInRect(pos))
			{
				
				return idx;
			}
		}

		return -1;
	}

    private bool TestHorizontalDrag(Vector2 delta)
    {
        float sensitivity = 100.0f / 100.0f;
        // |x| > |y| counts as horizontal, so a perfect diagonal is vertical.
        if (Mathf.Abs(sensitivity * delta.x) > Mathf.Abs(delta.y))
        {
           
            return true;
        }
        else
        {
            return false;
        }
    }

    private void BeginHorizontalDrag(Vector2 startPos, Vector2 delta)
    {
        int itemIdx = GetItemFromPos(startPos);
        // Reached only when |x| > |y|, so x is never zero here.
        if (delta.x > 0)
        {
            onPreviousPressed.Invoke();
        }
        else if (delta.x < 0)
        {
            onNextPressed.Invoke();
        }
    }

    private void BeginVerticalDrag(Vector2 startPos, Vector2 delta)
    {
       
    }

    /// <summary>
    /// Reports fixed size and spacing to the layout; the update methods do nothing.
    /// </summary>
    public bool HasVariableSize ()
	{
		return false;
	}
	public bool HasVariableSpacing ()
	{
		return false;
	}
	public virtual bool IsUpdatingChildren ()
	{
		return false;
	}
	public void UpdateSize ()
	{
	}
	public void UpdatePosition ()
	{
	}
}
