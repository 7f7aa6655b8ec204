/*
 * Manages a hand of cards shown as a list. Items are drawn from a pool or cloned from a template,
 * one can be selected, and a separate drag copy follows the pointer once a card is pulled out.
 * OnReceiveInput drives it: a press captures input and selects the card under the pointer, and
 * while TestMove reports the pointer inside the hand, moving changes the selection. Leaving the
 * hand hides the selected card and starts the drag copy; releasing outside ends the drag and may
 * raise onDrop through ManualDrop, with CurrentOnDrop set to this control. Start must run before
 * dragging, because it creates dragItem.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent (typeof(Gfx2DRect))]
public class CardHandListCtrl : Gfx2DInputReceiverBase
{
    /// <summary>
    /// Cloned once in Start to build dragItem, and again in AddItem whenever the pool is empty.
    /// </summary>
    public Gfx2DListItem templateItem;
    [System.NonSerialized]
    public Gfx2DListItem dragItem;

    /// <summary>
    /// When true, hiding a card deactivates the whole item; otherwise only the item's first child
    /// is switched off.
    /// </summary>
    public bool hideDraggedItem = false;
    public UnityEvent onDrag;
    public UnityEvent onSelectionChanged;
    public UnityEvent onDrop;

    public Gfx2DRect contentRect;
    public Gfx2DRect dropTarget;
    public Gfx2DRect dragInRect;

    /// <summary>
    /// How far y may rise above the lowest press point, touchDownMinPosition.y, while moving inside
    /// the hand still changes the selection.
    /// </summary>
    public float maxVerticalDragUp;

    /// <summary>
    /// -1 means no selection; DisposeItem shifts it so it keeps pointing at the same card.
    /// </summary>
    public int SelectedIndex { get; set; }
    public Vector2 dropCoord { get; set; }

    [HideInInspector]
    public List<Gfx2DListItem> itemList;

    [HideInInspector]
    public Queue<Gfx2DListItem> itemPool = new Queue<Gfx2DListItem>();

    /// <summary>
    /// Reset to null when a drag starts, and set to dropTarget when a release is accepted as a
    /// drop.
    /// </summary>
    private Gfx2DRect m_crtDropTargetImpl = null;

    /// <summary>
    /// True from a press until the matching up or cancelDrag input arrives.
    /// </summary>
    private bool m_Dragging = false;
    /// <summary>
    /// Whether the previous drag event passed TestMove; comparing it with the new result detects
    /// entering or leaving the hand.
    /// </summary>
    private bool m_Inside = false;

    /// <summary>
    /// Its y tracks the smallest y reached since the press and limits selection changes together
    /// with maxVerticalDragUp.
    /// </summary>
    Vector2 touchDownMinPosition;
    public bool dragOut = true;
    /// <summary>
    /// Static, so one value is shared by every instance of this control.
    /// </summary>
    static CardHandListCtrl currentOnDrop = null;

    public static CardHandListCtrl CurrentOnDrop { get { return currentOnDrop; } }

    public int lastStartActionTurn = -1;
    public int lastPlayerInputStateIndex;            // to assure we're still in the expected input state when end drag actually happens

    /// <summary>
    /// Returns every item to the pool and clears the selection and drag state.
    /// </summary>
    public void Clear()
    {
        foreach (Gfx2DListItem item in itemList)
        {
            itemPool.Enqueue(item);
            // A hidden card may have its first child switched off, so it is turned back on here so
            // that a pooled item shows its content when reused.
            ResetContentVisible(item);
            item.gameObject.SetActive(false);
        }

        itemList.Clear();

        SelectedIndex = -1;
        currentOnDrop = null;

        if (templateItem != null)
            templateItem.gameObject.SetActive(false);

        m_Dragging = false;
        lastStartActionTurn = -1;
        lastPlayerInputStateIndex = -1;
    }


    /// <summary>
    /// Appends one item, taking a pooled instance before cloning templateItem.
    /// </summary>
    public void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout)
    {
        Gfx2DListItem crtInstance = null;

        if (itemPool.Count > 0)
            crtInstance = itemPool.Dequeue();
        else
            crtInstance = GameObject.Instantiate(templateItem);        

        Gfx2DRect crtRect = crtInstance.Rect2D;

        crtRect.SetParent(contentRect);
        // Moving the item to the last sibling keeps the transform order in step with itemList.
        crtRect._transform.SetAsLastSibling();
        crtInstance.gameObject.SetActive(true);

        // add to the end
        itemList.Add(crtInstance);

        // update
        crtInstance.SetItem(itemData);
        // New items start with an unselected look, and SelectedIndex is left as it was.
        crtInstance.Select(false);

        if (bRefreshLayout)
            contentRect.RefreshLayout(false);
    }

    public void DisposeItem(int itemIdx, bool bRefreshLayout = true)
    {
        // Out-of-range indexes are ignored.
        if (itemIdx < 0 || itemIdx >= itemList.Count)
            return;

        // update selected item index
        if (itemIdx == SelectedIndex)
        {
            // Example: with card 3 selected, removing card 3 clears the selection, while removing
            // card 1 moves it to 2 so it still names the same card.
            SelectedIndex = -1;
        }
        else if (itemIdx < SelectedIndex)
        {
            SelectedIndex--;
        }           

        // disable and put in pool
        itemPool.Enqueue(itemList[itemIdx]);
        ResetContentVisible(itemList[itemIdx]);
        itemList[itemIdx].gameObject.SetActive(false);

        // remove from the list
        itemList.RemoveAt(itemIdx);

        // This refreshes the control's own Rect2D, whereas AddItem refreshes contentRect.
        if (bRefreshLayout)
            Rect2D.RefreshLayout();
    }

    public Gfx2DListItemData GetSelectedItemData()
    {
        if (SelectedIndex < 0 || SelectedIndex >= itemList.Count)
            return null;

        return itemList[SelectedIndex].data;
    }

    public Gfx2DListItem GetSelectedItem()
    {
        if (SelectedIndex < 0 || SelectedIndex >= itemList.Count)
            return null;

        return itemList[SelectedIndex];
    }

    // Use this for initialization
    public void Start () 
    {
        // Creates the drag copy under contentRect, inactive, and resets drag state and the hold
        // delay.
        Gfx2DInputManager.RegisterInputReceiver(this);

        if (templateItem != null)
        {
            dragItem = GameObject.Instantiate(templateItem);
            dragItem.Rect2D.SetParent(contentRect);
            dragItem.gameObject.SetActive(false);
        }   

        m_Dragging = false;
        m_Inside = false;
        currentOnDrop = null;
        lastStartActionTurn = -1;
        lastPlayerInputStateIndex = -1;
        delayInputIngame = SystemSettings.Instance.IngameDetailsDelay;
    }

    public void Update()
    {
        // -1 means no timer is running. Example: a delay of 0.5 and a press at 10.0 hides the
        // selected card's content at 10.5 and raises onSelectionChanged once, after which the
        // timer is cleared.
        if (timerDetails != -1)
        {
            float elapsed = Time.time - timerDetails;
            if (elapsed >= delayInputIngame)
            {
                timerDetails = -1;
                if (SelectedIndex >= 0 && SelectedIndex < itemList.Count)
                {
                    SetContentVisible(itemList[SelectedIndex], false);
                    onSelectionChanged.Invoke();
                }
            }
        }
    }

    void SetContentVisible(Gfx2DListItem item, bool bValue)
    {
        // With hideDraggedItem set, the whole item is toggled; otherwise only its first child is.
        if (hideDraggedItem)
            item.gameObject.SetActive(bValue);
        else
            item.transform.GetChild(0).gameObject.SetActive(bValue);
    }

    void ResetContentVisible(Gfx2DListItem item)
    {
        item.transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// A negative index or an empty list means "select none"; an index past the end is stored as
    /// given but never used to touch an item. Returns true only when the selection actually
    /// changed.
    /// </summary>
    public bool SelectItem(int itemIdx, bool bNotify, bool hideSourceElement = true)
    {
        if (itemIdx < 0 || itemList.Count <= 0)
            itemIdx = -1;

        if (itemIdx != SelectedIndex)
        {
            if (SelectedIndex >= 0 && SelectedIndex < itemList.Count)
            {
                // The previous card is reactivated before being shown, since with hideDraggedItem
                // it may have been deactivated.
                itemList[SelectedIndex].gameObject.SetActive(true);
                SetContentVisible(itemList[SelectedIndex], true);
            }

            SelectedIndex = itemIdx;

            if (hideSourceElement)
            {
                if (SelectedIndex >= 0 && SelectedIndex < itemList.Count)
                    SetContentVisible(itemList[SelectedIndex], false);
            }


            if (bNotify)
                onSelectionChanged.Invoke();

            return true;
        }

        return false;
    }

    public float timerDetails = -1;
    float delayInputIngame = -1.0f;

    public void FakeStartDragItem(Gfx2DListItem item)
    {
        // FindIndex gives -1 for an item not in itemList, and the int overload then does nothing.
        FakeStartDragItem(itemList.FindIndex((Gfx2DListItem it) => { return ReferenceEquals(it, item); }));
    }

    /// <summary>
    /// Places the drag copy exactly over the item without pointer input and hides the source;
    /// FakeEndDragItem reverses this using customData.
    /// </summary>
    public void FakeStartDragItem(int idx)
    {
        if (idx < 0 || idx >= itemList.Count)
            return;
 
        // get the rect & set a reference
        Gfx2DRect rect = dragItem.Rect2D;
        Gfx2DRect refRect = itemList[idx].Rect2D;

        dragItem.gameObject.SetActive(true);
        rect.pivot = refRect.pivot;
        rect.size = refRect.size;
        rect.position = refRect.position;
        rect.RefreshLayout();

        // set scale animation
        dragItem.SetItem(itemList[idx].data);
        dragItem.customData = idx;
        dragItem.OnStartDrag();
        rect.RefreshLayout();

        // hide selected item
        SetContentVisible(itemList[idx], false);
    }

    public void FakeEndDragItem()
    {
        // nothing is being dragged
        if (dragItem == null || dragItem.customData == -1)
            return;

        // get the rect & set a reference
        Gfx2DRect rect = dragItem.Rect2D;
        int idx = dragItem.customData;

        Util.Assert(idx >= 0 && idx < itemList.Count);
        dragItem.OnEndDrag();
        rect.UpdateFromElement();

        // hide selected item
        dragItem.customData =  -1;
        dragItem.gameObject.SetActive(false);
        SetContentVisible(itemList[idx], true);        
    }

    /// <summary>
    /// Used when the pointer leaves the hand: the copy is centred on startPos rather than on the
    /// card's own position. A negative index or a non-draggable card clears the copy's data and
    /// customData, so OnDrag and FakeEndDragItem ignore it.
    /// </summary>
    void StartDragging(Vector2 startPos, int selectedIndex)
    {
        int idx = selectedIndex;

        if (idx >= 0 && itemList[idx].isDraggable)
        {
            // get the rect & set a reference
            Gfx2DRect rect = dragItem.Rect2D;
            Gfx2DRect refRect = itemList[idx].Rect2D;

            dragItem.gameObject.SetActive(true);
            rect.pivot = refRect.pivot;
            rect.size = refRect.size;
            // The logic below must match Gfx2DListCtrl-StartDragging()!
            rect.position = startPos - refRect.size/2f;
   
            // The copy gets a zOffset 25 below the source card's, giving it a different depth from
            // the card it was taken from.
            rect.zOffset = refRect.zOffset - 25;
             dragItem.Rect2D.RefreshLayout();
            // set scale animation
            dragItem.isDragged = true;   
            dragItem.SetItem(itemList[idx].data);
            dragItem.Rect2D.RefreshLayout();
            dragItem.customData = idx;
            SetContentVisible(itemList[idx], false);
            dragItem.OnStartDrag();


            rect.UpdateFromElement();
        }
        else
        {
            dragItem.data = null;
            dragItem.customData = -1;     // guart it set to -1
        }

        m_crtDropTargetImpl = null;
    }

    /// <summary>
    /// Same as the other StartDragging, but the card is found by hit test and the copy starts
    /// exactly over it instead of centred on the pointer.
    /// </summary>
    void StartDragging(Vector2 startPos)
    {
        int idx = GetItemFromPos(startPos);

        if (idx >= 0 && itemList[idx].isDraggable)
        {
            // get the rect & set a reference
            Gfx2DRect rect = dragItem.Rect2D;
            Gfx2DRect refRect = itemList[idx].Rect2D;

            dragItem.gameObject.SetActive(true);
            rect.pivot = refRect.pivot;
            rect.size = refRect.size;
            // The logic below must match Gfx2DListCtrl-StartDragging()!
            rect.position = refRect.position;
            rect.zOffset = refRect.zOffset - 25;
            dragItem.Rect2D.RefreshLayout();
            // set scale animation
            dragItem.isDragged = true;
            dragItem.SetItem(itemList[idx].data);
            dragItem.Rect2D.RefreshLayout();
            dragItem.customData = idx;
            SetContentVisible(itemList[idx], false);
            dragItem.OnStartDrag();


            rect.UpdateFromElement();
        }
        else
        {
            dragItem.data = null;
            dragItem.customData = -1;     // guart it set to -1
        }

        m_crtDropTargetImpl = null;
    }

    private void OnDrag(Vector2 position)
    {
        int idx = dragItem.customData;

        if (idx >= 0)
        {
            Gfx2DRect rect = dragItem.Rect2D;
 

            // The copy is centred on the pointer; nothing moves while customData is -1.
            rect.position = position - rect.size / 2f;
            rect.UpdateFromElement();


            onDrag.Invoke();
        }
    }

    /// <summary>
    /// Called with bSuccess true on release outside the hand, and false when the pointer comes back
    /// inside, which returns the card without a drop.
    /// </summary>
    private void OnEndDrag(Vector2 pos, bool bSuccess)
    {
        dragItem.isDragged = false;
        dragItem.OnEndDrag();

        // get the rect & set a reference
        Gfx2DRect rect = dragItem.Rect2D;
        rect.UpdateFromElement();

        // disable the item
        bool bDisable = false;
        // The release counts as a drop when there is no dropTarget, or when the point is inside
        // dropTarget and either dropTarget is this control's own object or the point is outside
        // this control's rect.
        if (dropTarget == null)
        {
            // nothing to do, just go back
            bDisable = true;
        }
        else if (dropTarget.IsCanvasPointInRect(pos))
        {

            // execute the drop action
            if (!ReferenceEquals(dropTarget.gameObject, this.gameObject))
            {
                if (!Rect2D.IsCanvasPointInRect(pos))
                {
                    m_crtDropTargetImpl = dropTarget;

                    bDisable = true;
                }
            }
            else
            {
                m_crtDropTargetImpl = dropTarget;
                bDisable = true;
            }
        }      

        // set 
        int idx = dragItem.customData;

        if (idx >= 0 && idx < itemList.Count)
        {
            // The source card is shown again whether or not a drop happens.
            SetContentVisible(itemList[idx], true);
        }

        // check if success
        if (bSuccess && bDisable && dragItem.gameObject.activeSelf)
        {
            dropCoord = pos;
            ManualDrop(false);
        }

        dragItem.gameObject.SetActive(false);
     
    }

    /// <summary>
    /// Listeners of onDrop can read CurrentOnDrop to learn which hand raised it.
    /// </summary>
    public void ManualDrop(bool bDisableDragItem)
    {
        currentOnDrop = this;
        onDrop.Invoke();

        currentOnDrop = this;     // it should be set to null, but could have been reset anywhere in the call above..

        if (bDisableDragItem)
            dragItem.gameObject.SetActive(false);        
    }

    /// <summary>
    /// True while the pointer's screen y is at most the top of contentRect's screen rect, or of
    /// dragInRect while dragging out; x is not checked, so a pointer beside the rect still counts
    /// as inside.
    /// </summary>
    private bool TestMove(Vector2 canvasPosition, Vector2 delta, bool isDragging)
    {
        Gfx2DRect split = contentRect;
        if (isDragging && dragInRect != null)
            split = dragInRect;

        Vector2 screenPoint = contentRect.canvas.CanvasToScreen(canvasPosition);

        Rect sr = split.GetScreenRect();

        return (screenPoint.y <= sr.yMax);
    }

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType) 
	{
		switch (inputType)
        {
            case Gfx2DInputTypeEnum.down:
                // Without side logic a press is ignored entirely, and no turn or input state is
                // recorded.
                if (CardGameLogic.Instance.SideLogic == null)
                   break;
                if (dragOut)
                {
                    Gfx2DInputManager.CaptureInput(this, this);
                    // The pressed card stays visible here; it is hidden later by the Update timer
                    // or when a drag starts.
                    SelectItem(GetItemFromPos(canvasPosition), false, false); // for hides cards
                    if (SelectedIndex != -1)
                    {
                        timerDetails = Time.time;
                        touchDownMinPosition = canvasPosition;
                        inputChannel.startPosition.y = GetCardHoldOffset().y; // takes care of maxVerticalDragUp
                    }
                    m_Dragging = true;
                    m_Inside = true;
                }
                // Recorded on every handled press, even when dragOut is false and nothing gets
                // selected.
                lastStartActionTurn = CardGameLogic.Instance.SideLogic.CurrentTurn;
                lastPlayerInputStateIndex = CardGameLogic.Instance.SideLogic.m_inputStateEntryIndex;
                break;

            case Gfx2DInputTypeEnum.up:
            case Gfx2DInputTypeEnum.cancelDrag:
                  // On release while still inside, the selection is cleared with notification;
                  // outside, the drag is ended as a possible drop.
                  timerDetails = -1;
                if (m_Dragging)
                {
                   
                    Gfx2DInputManager.ReleaseInput(this, this);

                    if (m_Inside)
                    {
                        SelectItem(-1, true, true);
                    }
                    else
                    {
                        OnEndDrag(inputChannel.position, true);
                    }  
                    
                    m_Dragging = false;
                }
                break;

            case Gfx2DInputTypeEnum.drag:
                if (m_Dragging)
                {
                    // textMove is true while the pointer is inside the hand.
                    bool textMove = TestMove(canvasPosition, inputChannel.startPosition, isDragging: !m_Inside);

                    // check if we exceeded the top boundary
                    if (textMove)
                    {
                        if (!m_Inside)
                        {
                            // Coming back inside ends the drag copy without a drop.
                            OnEndDrag(inputChannel.position, false);
                        }

                        int idx = GetItemFromPos(canvasPosition);
                        // Example: with a lowest y of 300 and maxVerticalDragUp 40, moving onto
                        // another card at y 330 selects it, but at y 350 it does not.
                        if (SelectedIndex != idx && (canvasPosition.y - maxVerticalDragUp <= touchDownMinPosition.y))
                        {
                            SelectItem(idx, true, true);            // change in selection->translate                                 
                            if (SelectedIndex != -1)
                            {
                                inputChannel.startPosition = GetCardHoldOffset(); // give the offset where we dropped the card
                            }
                        }
                        if (canvasPosition.y < touchDownMinPosition.y)                        
                            touchDownMinPosition.y = canvasPosition.y; 

                        inputChannel.startPosition.x = canvasPosition.x;
                    }
                    else
                    {
                        // On the first event outside the hand, the held card is deselected and the
                        // drag copy starts from it; later events only move the copy.
                        timerDetails = -1;
                        if (m_Inside)
                        {
                            int nIdx = SelectedIndex;
                            SelectItem(-1, true, true);

                            // start dragging the card from where left
                            if (nIdx != -1)
                            {
                                StartDragging(canvasPosition, nIdx);
                                inputChannel.startPosition = inputChannel.position + dragItem.Rect2D.position - dragItem.Rect2D.size / 2f;
                            }
                        }

                        OnDrag(inputChannel.position);
                    }
                    // Stored after handling so the next drag event can tell whether the pointer
                    // crossed the boundary.
                    m_Inside = textMove;
                }
                break;
		}

        return base.OnReceiveInput (inputChannel, canvasPosition, inputType);
	}

	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return true;
	}

	public override bool IsDragValid()
	{
		return dragItem != null && dragItem.gameObject.activeSelf;
	}

    /// <summary>
    /// Get the item at the given position.
    /// Return -1 if item witch has this position is not found.
    /// </summary>
    public int GetItemFromPos(Vector2 pos)
    {
        if (contentRect == null)
            return -1;

        // Points outside contentRect are rejected before any per-item test.
        if (!contentRect.GetRect().Contains(pos))
            return -1;

        // Rects are refreshed from transforms so the hit tests use current positions; the first
        // match wins, so overlapping cards resolve to the lower index.
        Rect2D.UpdateFromTransformRecursive();

        int cnt = itemList.Count;
        for (int i = 0; i < cnt; i++)
        {
            if (itemList[i].Rect2D.IsCanvasPointInRect(pos))
                return i;
        }

        return -1;
    }

    public void DeactivateAllElementsInput()
    {
        foreach (var item in itemList)
        {
            item.isSelectable = false;
        }
    }

    public void ActivateElementInput(int nIndex)
    {
        itemList[nIndex].isSelectable = true;
    }
    
    Vector2 GetCardHoldOffset()
    {
        // Needs SelectedIndex to be a valid index. Example: a rect at x 100, width 80, y 200,
        // height 120 gives (140, 212).
        Rect cardRect = itemList[SelectedIndex].Rect2D.GetRect();
        // Take into account we drag the card from near its bottom side, at a tenth of the height.
        return new Vector2(cardRect.xMin + cardRect.width * 0.5f, cardRect.yMin + cardRect.height * 0.1f);
    }
}
