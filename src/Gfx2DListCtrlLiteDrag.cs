/*
 * Keeps a list of items cloned from a template under its own rect and tracks one selected index.
 * It also lets a press-and-move on an item drag a separate copy across the canvas to drop targets.
 * OnReceiveInput drives everything: down captures input, click and long press select, and
 * beginDrag picks the horizontal or vertical path from the larger axis of the delta. After that,
 * drag moves the copy, and up or cancelDrag ends the drag. The copy is created once in Awake, and
 * its customData holds the dragged item's index, or -1 when no drag is running. Entering one of
 * altDragAndDropElements swaps in that target's own drag item, and re-entering dropTarget swaps
 * back. On release OnEndDrag looks up the target under the pointer, stores it in currentDropTarget
 * and dropCoord, and raises the drop events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// Same as Gfx2DListCtrlLite but supports item dragging
[ExecuteInEditMode]
[RequireComponent (typeof(Gfx2DRect))]
public class Gfx2DListCtrlLiteDrag : Gfx2DInputReceiverBase, IGfx2DLayoutComponent
{
	public enum ScrollMode
	{
		none,
		ascending,
		descending
	}

	public Gfx2DListItem templateItem;
	public Gfx2DListItem dragItemPrefab;
	/// <summary>
	/// The single drag copy made in Awake; its customData is the dragged item's index or -1, and
	/// DraggedIndex and OnDrag read it.
	/// </summary>
	private Gfx2DListItem dragItem;

    public List<DragAndDropTargetClass> altDragAndDropElements;
    

    public bool itemSelection;
    public bool itemLongPress;
    public bool dragOut;

    public UnityEvent onTap;
    public UnityEvent onSelectionChanged;
    public UnityEvent onLongPress;
    public UnityEvent onDrop;
    public UnityEvent onTargetModified;
    public UnityEvent onTargetDropped;
    public UnityEvent onNextPressed;
    public UnityEvent onPreviousPressed;
    public bool isDragActive = true;
    public bool hideDraggedItem;
    public bool allowNullSelection;
    public Gfx2DRect dropTarget;
    /// <summary>
    /// The alternate target most recently entered during a drag; OnDrag sets it, and it stays set
    /// after the drag ends for OnEndDrag and the Activate methods.
    /// </summary>
    DragAndDropTargetClass currentTargetClass;
    [HideInInspector]
    public Vector2 startPosition = new Vector2(0, 0);
    Gfx2DRect m_currentDropTarget;
    /// <summary>
    /// True while the default copy is the one shown; false after the drag enters an alternate
    /// target, whose own drag item is then shown instead. StartDragging resets it to true.
    /// </summary>
    bool m_isInMainTarget = true;
    public int DraggedIndex
    {
        // Gives -1 when no copy exists; otherwise customData, which is also -1 between drags.
        get { return dragItem ? dragItem.customData : -1; }
    }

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

    
    void Awake()
    {
		if (dragItemPrefab != null)
		{
			// The copy lives under this list and stays hidden until a drag begins.
			dragItem = Instantiate(dragItemPrefab);
			dragItem.transform.SetParent(transform);
			dragItem.gameObject.SetActive(false);
		}
    }
    
    public void Clear()
    {        
        // Set here as well as in Start, so AddItem after Clear has a parent even if Start has not
        // run yet.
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
			// The template only serves as the Instantiate source and stays hidden.
			templateItem.gameObject.SetActive(false);
		}

		if (dragItem != null)
		{
			dragItem.gameObject.SetActive(false);
		}
    }

    public void OnDestroy()
    {
        if (dragItem != null)
        {
            Util.Destroy(dragItem.gameObject);
        }
    }



    public DragAndDropTargetClass CurrentTargetClass
    {
        get
        {
            return currentTargetClass;
        }
    }

    public void SetDragActive(bool isActive)
    {
        isDragActive = isActive;
    }


	public void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout)
    {
		// Each item is a clone of templateItem placed under contentRect; SetItem resets its
		// customData to -1 and Select(false) clears the data's selected flag. Passing false for
		// bRefreshLayout lets a caller add many items and refresh once.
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

		// Keeps SelectedIndex on the same item after removal: with SelectedIndex 3, removing 1
		// gives 2, removing 3 gives -1, removing 5 leaves 3.
		if (itemIdx == SelectedIndex)
		{
			SelectedIndex = -1;
		}
		else if (itemIdx < SelectedIndex)
		{
			SelectedIndex--;
		}
		listItem.GetComponent<Gfx2DRect>().SetParent(null);

		// Destroy is deferred in play mode; in edit mode the object is destroyed at once with
		// DestroyImmediate.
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

	void Start () 
	{
		Gfx2DInputManager.RegisterInputReceiver(this);		
        contentRect = GetComponent<Gfx2DRect>();
	}

	public Gfx2DListItemData GetSelectedItemData()
	{
		// Null when nothing is selected or the index is out of range.
		if (SelectedIndex < 0 || SelectedIndex >= itemList.Count)
		{
			return null;
		}

		return itemList[SelectedIndex].data;
	}

    public Gfx2DListItemData GetDraggedItemData()
    {
        // Null when no drag is running, because DraggedIndex is -1 then.
        if (DraggedIndex < 0 || DraggedIndex >= itemList.Count)
        {
            return null;
        }

        return itemList[DraggedIndex].data;
    }

    public void DeactivateAllElementsInput()
	{
		foreach(Gfx2DListItem item in itemList)
		{
            // SelectItem refuses a non-selectable item, and StartDragging will not drag it.
            item.isSelectable = false;
			
		}
	}

    public void ActivateAllElementsInput()
    {
        foreach (Gfx2DListItem item in itemList)
        {
            item.isSelectable = true;
        }
    }

    public void ActivateElementInput(int nIndex)
    {
        itemList[nIndex].isSelectable = true;
    }


    /// <summary>
    /// Raises onSelectionChanged only when the index changes. An index past the end, or -1 with
    /// allowNullSelection on or an empty list, is stored as SelectedIndex without marking any item.
    /// </summary>
    public void SelectItem(int itemIdx, bool bNotify)
	{
        // Some indices are refused: a negative one on a non-empty list while null selection is
        // off, or a non-selectable item. These set SelectedIndex to -1, deselect the previous item
        // and return without raising onSelectionChanged.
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

		// Tapping the item that is already selected does nothing and raises no event.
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
		}
	}

	public void FakeStartDragItem(Gfx2DListItem item)
	{
		// Matches by reference; an item not in the list gives -1, and the call then does nothing.
		FakeStartDragItem(itemList.FindIndex(it => object.ReferenceEquals(it, item)));
	}

	// this method is a helper that must be called when start dragging fake elements for convenient checking
	public void FakeStartDragItem(int idx)
	{
		// Shows the copy over item idx with its pivot, size and position. Unlike StartDragging, it
		// sets neither isDragged nor startPosition and leaves the drop-target state as it was.
		if (idx >= 0 && idx < itemList.Count)
		{
			Gfx2DRect dragItemRect = dragItem.GetComponent<Gfx2DRect>();
			Gfx2DRect selfElementRect = itemList[idx].GetComponent<Gfx2DRect>();
	
			dragItem.gameObject.SetActive(true);
			dragItemRect.pivot = selfElementRect.pivot;
			dragItemRect.size = selfElementRect.size;
			dragItemRect.position = selfElementRect.position;

			dragItem.SetItem(itemList[idx].data);
            // Must come after SetItem, which resets customData to -1.
            dragItem.customData = idx;

            dragItem.OnStartDrag();

			if (hideDraggedItem)
			{
				Util.Assert(idx >= 0 && idx < itemList.Count);
				itemList[idx].gameObject.SetActive(false);
			}

			dragItemRect.UpdateFromElement();
		}
	}

	// this method is a helper that must be called when start dragging fake elements for convenient checking
	public void FakeEndDragItem()
	{
		// customData -1 means no fake drag is showing, so a repeated call does nothing.
		if (dragItem != null && dragItem.customData != -1)
		{
			Gfx2DRect dragItemRect = dragItem.GetComponent<Gfx2DRect>();
			int     originalItemIdx = dragItem.customData;

			Util.Assert(originalItemIdx >= 0 && originalItemIdx < itemList.Count);

			dragItem.OnEndDrag();
			dragItemRect.UpdateFromElement();
			dragItem.gameObject.SetActive(false);
			// Marks the copy idle, so DraggedIndex reads -1 again.
			dragItem.customData = -1;

			if (hideDraggedItem)
			{
				itemList[originalItemIdx].gameObject.SetActive(true);
			}
		}
	}

	void StartDragging(Vector2 startPos)
	{
		// Only a draggable, selectable item under startPos starts a drag. Otherwise customData -1
		// tells BeginHorizontalDrag and BeginVerticalDrag to leave m_isDragging false.
		int itemIdx = GetItemFromPos(startPos);
		
		if (itemIdx >= 0 && itemList[itemIdx].isDraggable && itemList[itemIdx].isSelectable)
		{
			Gfx2DRect dragItemRect = dragItem.GetComponent<Gfx2DRect>();
			Gfx2DRect selfElementRect = itemList[itemIdx].GetComponent<Gfx2DRect>();
			
			dragItem.gameObject.SetActive(true);
			dragItemRect.pivot = selfElementRect.pivot;
			dragItemRect.size = selfElementRect.size;
			dragItemRect.position = selfElementRect.position;
			dragItem.isDragged = true;
			
			dragItem.SetItem(itemList[itemIdx].data);
			// Set after SetItem, which would otherwise reset it to -1.
			dragItem.customData = itemIdx;
            if (hideDraggedItem)
            {
                itemList[itemIdx].gameObject.SetActive(false);
            }
            startPosition = startPos;

            dragItem.OnStartDrag(startPos);
			dragItemRect.UpdateFromElement();
		}
		else
		{
			dragItem.data = null;
			dragItem.customData = -1;
		}

		// Each drag starts with no drop target and the default copy shown.
		m_currentDropTarget = null;
		m_isInMainTarget = true;
	}

	void OnEndDrag(Vector2 pos, bool bSuccess)
	{
        // Ends whichever copy is showing, the default one or the current alternate's. Both are
        // then hidden. A cancelDrag passes bSuccess false, which still runs the target search and
        // onTargetDropped but skips onDrop.
        if (dragItem.gameObject.activeInHierarchy)
        {
            dragItem.isDragged = false;
            dragItem.OnEndDrag();
        }
        else if (CurrentTargetClass != null && CurrentTargetClass.dragItem != null && CurrentTargetClass.dragItem.gameObject.activeInHierarchy)
        {
            CurrentTargetClass.dragItem.OnEndDrag();
        }

        Gfx2DRect dragItemRect = dragItem.Rect2D;
		
		dragItemRect.UpdateFromElement();
		dragItem.gameObject.SetActive(false);

        bool targetIsFound = false;
        // With no drop target and no alternates, any release counts as a drop.
        if (dropTarget == null && altDragAndDropElements.Count == 0)
        {
            targetIsFound = true;
        }
        else if (dropTarget.IsCanvasPointInRect(pos))
        {
            // A foreign dropTarget accepts the release only outside this list's own rect; a
            // dropTarget that is this list accepts any point in it. onTargetDropped fires either
            // way once the point is in dropTarget.
            if (!object.ReferenceEquals(dropTarget.gameObject, gameObject))
            {
                // Avoid drop in self
                if (!Rect2D.IsCanvasPointInRect(pos))
                {
                    m_currentDropTarget = dropTarget;
                    targetIsFound = true;
                }
            }
            else
            {
                m_currentDropTarget = dropTarget;
                targetIsFound = true;
            }
            onTargetDropped.Invoke();
        }
        else
        {
            // The first alternate whose rect holds the point wins under the same self check,
            // raising onTargetDropped and its own onDrop.
            foreach(DragAndDropTargetClass dragAndDropTarget in altDragAndDropElements)
            {
                DragAndDropTargetClass currentTarget = dragAndDropTarget;
                if (currentTarget.dropTarget.IsCanvasPointInRect(pos))
                {
                    if (!object.ReferenceEquals(currentTarget.dropTarget.gameObject, gameObject))
                    {
                        // Avoid drop in self
                        if (!Rect2D.IsCanvasPointInRect(pos))
                        {
                            m_currentDropTarget = currentTarget.dropTarget;
                            targetIsFound = true;
                            onTargetDropped.Invoke();
                            currentTarget.onDrop.Invoke();
                            break;
                        }
                    }
                    else
                    {
                        m_currentDropTarget = currentTarget.dropTarget;
                        onTargetDropped.Invoke();
                        currentTarget.onDrop.Invoke();
                        targetIsFound = true;
                        break;
                    }

                }
                

            }
        }

        if (hideDraggedItem)
		{
			// The dragged index is still in customData, since this method does not reset it.
			int draggedItemIdx = dragItem.customData;

			if (draggedItemIdx >= 0)
			{
				Util.Assert(draggedItemIdx >= 0 && draggedItemIdx < itemList.Count);
				itemList[draggedItemIdx].gameObject.SetActive(true);
			}
		}
        if(CurrentTargetClass != null && CurrentTargetClass.dragItem != null)
        {
            CurrentTargetClass.dragItem.gameObject.SetActive(false);
        }
        if (targetIsFound && bSuccess)
        {
            // dropCoord is only updated when onDrop fires.
            dropCoord = pos;
            onDrop.Invoke();
        }
    }

    [HideInInspector]
    public Vector2 dragPosition = new Vector2(0, 0);
    public Vector2 dropCoord { get; set; }

    public Gfx2DRect currentDropTarget
    {
        get { return m_currentDropTarget; }
    }

    public bool IsDraggging
    {
        get { return m_isDragging; }
    }
    public bool DragIsInMainTarget { get { return m_isInMainTarget; } }
    bool m_isDragging;
    /// <summary>
    /// Set by a long press when itemLongPress is on. While it is set, beginDrag and drag are
    /// ignored until the next down or up.
    /// </summary>
    bool m_inLongPress;

    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
        dragPosition = canvasPosition;
       switch (inputType)
		{

			case Gfx2DInputTypeEnum.down:
                m_isDragging = false;
                m_inLongPress = false;
                Gfx2DInputManager.CaptureInput(this, this);
				break;

			case Gfx2DInputTypeEnum.cancelDrag:
                Gfx2DInputManager.ReleaseInput(this, this);
                if (m_isDragging)
                {
                    // A cancelled drag ends without success, so onDrop is not raised.
                    OnEndDrag(inputChannel.position, false);
					m_isDragging = false;
                }
				break;

			case Gfx2DInputTypeEnum.up:
                Gfx2DInputManager.ReleaseInput(this, this);
                if (m_isDragging)
                {
                    OnEndDrag(inputChannel.position, true);
                     m_isDragging = false;
                }
				m_inLongPress = false;
				break;
			case Gfx2DInputTypeEnum.click:
                SelectItem(GetItemFromPos(canvasPosition), true);
				// A click off every item leaves SelectedIndex at -1 whatever allowNullSelection
				// is, so no tap fires.
				if (itemSelection && SelectedIndex != -1)
				{
					itemList[SelectedIndex].OnTap();

                    if (onTap != null)
                    {
                        onTap.Invoke();
                    }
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
                
                if(!m_inLongPress)
                {
                    // Compares the total delta since the press: (30, -10) goes horizontal, (10,
                    // 20) vertical, and equal sizes go vertical.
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
                if (!m_inLongPress)
                {
                    // Only true if a Begin call actually started a drag.
                    if (m_isDragging) 
                    {
                        OnDrag(inputChannel.deltaStart);
                    }
                }
				break;
			case Gfx2DInputTypeEnum.endDrag:
				// Nothing happens here; the drag ends on up or cancelDrag.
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

		// Returns the first item in list order whose rect holds the point, or -1.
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
        // The factor is 1, so the test is simply |x| > |y|.
        float sensitivity = 100.0f / 100.0f;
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
        // Only reached when |x| > |y|, so x is never zero here. Off an item, or with dragging off,
        // a rightward swipe raises onPreviousPressed and a leftward one onNextPressed. On an item
        // with dragging on but dragOut off, nothing happens.
        if (itemIdx != -1 && isDragActive)
        {
            if (dragOut && dragItem != null) {
                StartDragging(startPos);
                m_isDragging = dragItem.customData != -1 ? true : false;
                // Moves the copy at once by the distance already travelled before beginDrag.
                OnDrag(delta);
            } else {
                m_isDragging = false;
            }     
        }
        else 
        {
            m_isDragging = false;
            if (delta.x > 0)
            {
                onPreviousPressed.Invoke();
            }
            else if (delta.x < 0)
            {
                onNextPressed.Invoke();
            }
        }

        
    }

    private void BeginVerticalDrag(Vector2 startPos, Vector2 delta)
    {
       
        // No item check here; StartDragging decides, and a vertical swipe never pages.
        if (dragOut && dragItem != null && isDragActive)
        {
            StartDragging(startPos);
            m_isDragging = dragItem.customData != -1 ? true : false;
            OnDrag(delta);
        } else {
            m_isDragging = false;
        }
    }

    public void ActivateDefaultDragItem(Vector2 position)
    {
        // Needs CurrentTargetClass, which is set whenever m_isInMainTarget is false. The hidden
        // copy gets OnEndDrag and the shown one OnStartDrag.
        if (CurrentTargetClass.dragItem && CurrentTargetClass.dragItem.gameObject.activeInHierarchy)
        {
            CurrentTargetClass.dragItem.OnEndDrag();
            CurrentTargetClass.dragItem.gameObject.SetActive(false);
        }

        if (!dragItem.gameObject.activeInHierarchy)
        {
            dragItem.gameObject.SetActive(true);
            dragItem.OnStartDrag(position);
        }   
    }

    public void ActivateAltDragItem(Vector2 position)
    {
        if (dragItem.gameObject.activeInHierarchy)
        {
            dragItem.OnEndDrag();
            dragItem.gameObject.SetActive(false);
        }

        CurrentTargetClass.dragItem.Rect2D.position = dragPosition;

        if (!CurrentTargetClass.dragItem.gameObject.activeInHierarchy)
        {
            CurrentTargetClass.dragItem.gameObject.SetActive(true);
            CurrentTargetClass.dragItem.OnStartDrag(position);
        }   
    }

    void OnDrag(Vector2 delta)
    {
        
        int dragItemIdx = dragItem.customData;

        if (dragItemIdx >= 0)
        {
            Gfx2DRect dragItemRect = dragItem.Rect2D;
            Gfx2DRect selfElementRect = itemList[dragItemIdx].Rect2D;
            
            if(m_isInMainTarget == false)
            {
                dragItemRect = currentTargetClass.dragItem.Rect2D;
            }

            // Example: start (100, 200) and delta (40, -15) put the copy at (140, 185).
            dragItemRect.position = startPosition + delta;

            // Outside the main target, re-entering dropTarget swaps back to the default copy.
            // Inside it, the first alternate holding the point becomes currentTargetClass, raises
            // onTargetModified and swaps in its copy.
            if (!m_isInMainTarget && dropTarget.IsCanvasPointInRect(dragItemRect.position))
            {
                m_isInMainTarget = true;
                ActivateDefaultDragItem(dragItemRect.position);
            }
            else
            {
                foreach (DragAndDropTargetClass currentDropTarget in altDragAndDropElements)
                {

                    if (m_isInMainTarget && currentDropTarget.dropTarget.IsCanvasPointInRect(dragItemRect.position))
                    {
                        currentTargetClass = currentDropTarget;
                        m_isInMainTarget = false;
                        onTargetModified.Invoke();
                        ActivateAltDragItem(dragItemRect.position);
                        // The later UpdateFromElement then applies to the newly shown alternate
                        // copy.
                        dragItemRect = currentTargetClass.dragItem.Rect2D;
                        break;
                    }

                }
            }
            
             dragItemRect.UpdateFromElement();
        }
    }

    public void DestroyDragItem()
    {
        if (dragItem)
        {
            dragItem.DestroyContentObjects();
        }

        if (currentTargetClass != null && currentTargetClass.dragItem != null)
        {
            currentTargetClass.dragItem.DestroyContentObjects();
        }
    }

    /// <summary>
    /// Reports fixed size and spacing to the layout; UpdateSize and UpdatePosition do nothing.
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
