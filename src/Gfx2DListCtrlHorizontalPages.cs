/*
 * Implements a horizontally scrolling list whose items are grouped into fixed-capacity pages, plus
 * a small serializable record pairing a drop target with a callback. AddItem fills the last page
 * and opens a new one, reused from pagePool when possible, once that page is full. Pointer input
 * arrives through OnReceiveInput. A press selects the page and item under the pointer and captures
 * input. A horizontal drag moves horizontalOffset through OnScroll, and UpdateLayoutHorizontal
 * turns that offset into contentRect's position. When the drag ends, UpdatePagesPosX picks a snap
 * target and Update eases contentRect there over smoothTime, reselecting the first visible page
 * and refreshing the arrows each frame.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Links a drop target rect to an optional dragged item and the event to raise on drop; the
/// two-argument constructor leaves dragItem null.
/// </summary>
[System.Serializable]
  public class DragAndDropTargetClass 
{
	public Gfx2DListItem dragItem;
	public Gfx2DRect dropTarget;
	public UnityEvent onDrop;
	
	public DragAndDropTargetClass(Gfx2DRect dropTarget_, Gfx2DListItem dragItem_, UnityEvent onDrop_)
	{
		dragItem = dragItem_;
		dropTarget = dropTarget_;
		onDrop = onDrop_;
	}
	
	public DragAndDropTargetClass(Gfx2DRect dropTarget_, UnityEvent onDrop_)
	{
		dragItem = null;
		dropTarget = dropTarget_;
		onDrop = onDrop_;
	}
}

[ExecuteInEditMode]
[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DListCtrlHorizontalPages : Gfx2DInputReceiverBase, IGfx2DLayoutComponent
{
	public enum ScrollMode
	{
		none,
		ascending,
		descending
	}
	
	/// <summary>
	/// Prototype cloned by CreateNewPage when pagePool is empty; Clear hides it.
	/// </summary>
	public Gfx2DPageListItem pageTemplateItem;

	public bool itemSelection;
	public bool itemLongPress;
	
	/// <summary>
	/// none disables offset handling, arrow detection and arrow updates; descending measures the
	/// offset from the right end of the content.
	/// </summary>
	public ScrollMode horizontalScroll;
	/// <summary>
	/// Scroll distance from the content's start edge; UpdateLayoutHorizontal clamps it to [0,
	/// content width - mask width] when the content is wider than the mask.
	/// </summary>
	public float horizontalOffset;
	
	public UnityEvent onStart;		
	public UnityEvent onPressed;
	public UnityEvent onReleased;
	public UnityEvent onArrowPressed;
	public UnityEvent onPageChanged;
	public UnityEvent onLongPress;
	public UnityEvent onDrop;
	public UnityEvent onStopScroll;

	
	public CustomListener customListener;
	
	public Gfx2DRect listRect;
	public Gfx2DRect maskRect;
	public Gfx2DRect contentRect;
	
	[Tooltip("Left arrow should be outside the list")]
	public Gfx2DRect leftArrow;
	public Gfx2DRect leftArrowRect;
	
	[Tooltip("Right arrow should be outside the list")]
	public Gfx2DRect rightArrow;
	public Gfx2DRect rightArrowRect;
	
	[HideInInspector]
	public List<Gfx2DPageListItem> pagesList;
	/// <summary>
	/// Cached Gfx2DRect of each page, rebuilt in Start from pagesList.
	/// </summary>
	private List<Gfx2DRect> pagesListRect;
	
	public CustomListActionEvent onStartScroll = new CustomListActionEvent();
	public CustomListActionEvent onChangeScrollDirection = new CustomListActionEvent();
	
	[HideInInspector]
	public Queue<Gfx2DPageListItem> pagePool = new Queue<Gfx2DPageListItem>();
	   	
	/// <summary>
	/// Set when a drag (or a previous-page request) starts scrolling; up and endDrag snap only
	/// while it is set, and down or cancelDrag reset it.
	/// </summary>
	private bool m_bIsScrolling;
	/// <summary>
	/// While set by a long press, beginDrag and drag are ignored until the next down or up.
	/// </summary>
	private bool m_bInLongPress;
	
	// SFX
	public bool playBtnDisabledSfxOnRelease; // If true, the disabled sfx will be heared only if we release in the disabled item.
	public bool useCustomAudioIds;
	public AudioClipComponent btnDownSfx;
	public AudioClipComponent btnUpSfx;
	public AudioClipComponent btnDisabledSfx;
	
	/// <summary>
	/// -1 means no page is selected; SelectItem and the item lookups depend on this index being
	/// valid.
	/// </summary>
	public int SelectedPageIndex
	{
		get;
		set;
	}	
	public int SelectedItemIndex
	{
		get;
		set;
	}
	
	public Vector2 dropCoord
	{
		get;
		set;
	}
	
	/// <summary>
	/// Pages are pooled, not destroyed, so later AddItem calls can reuse them.
	/// </summary>
	public void Clear()
	{		
		foreach (Gfx2DPageListItem pageItem in pagesList)
		{
			pagePool.Enqueue(pageItem);
			pageItem.gameObject.SetActive(false);
		}
		pagesList.Clear();
				
				
		SelectedPageIndex = -1;
		SelectedItemIndex = -1;
		
		if(pageTemplateItem != null)
		{
			pageTemplateItem.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// SetAsLastSibling keeps the child order under contentRect the same as the order in pagesList,
	/// which the layout and the index-based lookups rely on.
	/// </summary>
	private void CreateNewPage()
	{
		Gfx2DPageListItem pageItem = null;
		if (pagePool.Count > 0)
		{
			pageItem = pagePool.Dequeue();
		}
		else
		{
			pageItem = GameObject.Instantiate(pageTemplateItem);
		}

		Gfx2DRect rect2D = pageItem.GetComponent<Gfx2DRect>();
		rect2D.SetParent(contentRect);
		rect2D._transform.SetAsLastSibling();
		pageItem.gameObject.SetActive(true);
		pagesList.Add(pageItem);
		pageItem.Select(false);
		
	}
	
	/// <summary>
	/// A page is started when the list is empty or its last page reports IsFull; Clear runs on it
	/// first because a pooled page comes back in the state it was left in.
	/// </summary>
	public void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout)
	{
		if(pagesList == null || pagesList.Count == 0 
			|| pagesList[pagesList.Count - 1].IsFull())
		{
			CreateNewPage();
			pagesList[pagesList.Count - 1].Clear();
		}
		pagesList[pagesList.Count - 1].AddItem(itemData, bRefreshLayout);
		
		if (bRefreshLayout)
		{
			contentRect.RefreshLayout();
		}
	}

	/// <summary>
	/// Removes a whole page, not an item. Selection is kept pointing at the same page: with page 3
	/// selected, removing page 1 makes it 2, and removing page 3 itself clears it to -1.
	/// </summary>
	public void DisposeItem(int pageIdx, bool refreshLayout = true)
	{
		Util.Assert(pageIdx >= 0 && pageIdx < pagesList.Count);

		if (pageIdx < 0 || pageIdx >= pagesList.Count) return;

		if (pageIdx == SelectedPageIndex) {
			SelectedPageIndex = -1;
		} else if (pageIdx < SelectedPageIndex) {
			--SelectedPageIndex;
		}

		pagePool.Enqueue(pagesList[pageIdx]);
		pagesList[pageIdx].gameObject.SetActive(false);
		pagesList.RemoveAt(pageIdx);
		
		if (refreshLayout)
		{
			contentRect.RefreshLayout();
		}
	}
	
	public Gfx2DListItemData GetSelectedItemData()
	{
		if ( IsValidPageIdx(SelectedPageIndex) && IsValidItemIdx(SelectedItemIndex) )
		{
			return pagesList[SelectedPageIndex].itemList[SelectedItemIndex].data;
		}
		return null;
	}
	
	public Gfx2DListItem GetSelectedPage()
	{
		if (SelectedPageIndex < 0 || SelectedPageIndex >= pagesList.Count)
			return null;
		return pagesList[SelectedPageIndex];
	}
	
	/// <summary>
	/// A page counts as visible when its left edge and every item's left edge are no more than 10
	/// units left of the mask's left edge; returns -1 if no page qualifies.
	/// </summary>
	public int GetFirstVisiblePage()
	{
		for(int i = 0; i < pagesList.Count; i++)
		{
			if ( pagesList[i].Rect2D.position.x >= maskRect.position.x - 10 
			     && pagesList[i].itemList.TrueForAll(a => a.Rect2D.position.x >= maskRect.position.x - 10) ) 
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Moves contentRect so the chosen page's left edge lands on the mask's left edge. The offset
	/// assumes all pages share page 0's width; for example, page 2 with 500-wide pages gives 1000.
	/// </summary>
	public void SetPage(int pageIdx)
	{
		contentRect.RefreshLayout(false);
	
		pageIdx = Mathf.Clamp(pageIdx, 0,pagesList.Count-1);
		contentRect.position = new Vector2((contentRect.position - pagesList[pageIdx].Rect2D.position + maskRect.position).x ,contentRect.position.y);
		horizontalOffset = pageIdx * pagesList[0].Rect2D.size.x;
		
		contentRect.RefreshLayout(false);
	}
	
	/// <summary>
	/// Only ascending mode moves. The 10-unit nudge records a negative lastDeltaX, which makes
	/// UpdatePagesPosX pick its leftward snap target.
	/// </summary>
	public void ScrollToNextPage()
	{
		if(TutorialManager.Instance.IsMenuTutorialOnScreen())
			return;
		
		if(GetFirstVisiblePage() == -1 || GetFirstVisiblePage() == pagesList.Count - 1)
			return;
		
		if (horizontalScroll == ScrollMode.ascending)
		{
			OnScroll(new Vector2(-10, 0) );
			UpdatePagesPosX();
		}
	}
	
	/// <summary>
	/// The positive 10-unit nudge records a positive lastDeltaX, which selects the snap target that
	/// brings the preceding page into view.
	/// </summary>
	public void ScrollToPreviousPage()
	{	if(TutorialManager.Instance.IsMenuTutorialOnScreen())
			return;
		
		if(GetFirstVisiblePage()<=0)
			return;
		
		
		if (horizontalScroll == ScrollMode.ascending)
		{
			m_bIsScrolling = true;
			int pageIndex = GetFirstVisiblePage();
			if ( pageIndex <= 0 )
			{
				return;
			}
			OnScroll(new Vector2(10, 0) );		
			UpdatePagesPosX();
		}
		else
		{
			m_bIsScrolling = true;
		}
	}
	
	public bool IsValidPageIdx(int idx)
	{
		return idx >= 0 && idx < pagesList.Count;
	}
	
	public bool IsValidItemIdx(int idx)
	{
		// Checks the item index against the currently selected page, not any other page.
		return IsValidPageIdx(SelectedPageIndex) && idx >= 0 && idx < pagesList[SelectedPageIndex].itemList.Count;
	}
		
	/// <summary>
	/// Example, ascending, content 1500, mask 500: an offset of 1200 is clamped to 1000 and content
	/// x becomes mask x - 1000. Descending turns offset 200 into 1000 - 200 = 800, so content x
	/// becomes mask x - 800. Content narrower than the mask is left-aligned when ascending;
	/// otherwise it is right-aligned and the positive gap is stored as the offset.
	/// </summary>
	private void UpdateLayoutHorizontal(bool bUpdateMask)
	{
		if (bUpdateMask)
			maskRect.RefreshLayout(false);

        float currentOffset = horizontalOffset;
        if (contentRect.size.x > maskRect.size.x) //Content bigger than Mask - Scroling allowed
        {
            if (currentOffset < 0)  //lower threshold
            {
                currentOffset = 0;
                horizontalOffset = 0;
            }
            else if (currentOffset + maskRect.size.x > contentRect.size.x) //higher threshold
            {
                currentOffset = contentRect.size.x - maskRect.size.x;
            }
            horizontalOffset = currentOffset;
            if (horizontalScroll == ScrollMode.descending)
            {
				currentOffset = contentRect.size.x - maskRect.size.x - currentOffset;
            }
            currentOffset = -currentOffset;
        }
        else  //Mask bigger than content - align depending on scroll mode
        {
            if (horizontalScroll == ScrollMode.ascending)
            {
                currentOffset = 0;
            }
            else
            {
                currentOffset = maskRect.size.x - contentRect.size.x;
            }
        	horizontalOffset = currentOffset;
        }
        contentRect.position = maskRect.position + new Vector2(currentOffset, 0);
	}
	
	/// <summary>
	/// Arrows are updated and the content is refreshed even when scrolling is off, so callers can
	/// rely on this for any mode.
	/// </summary>
	public void OnUpdateLayout(bool bUpdateMask)
	{
		if (horizontalScroll != ScrollMode.none)
		{
			UpdateLayoutHorizontal(bUpdateMask);
		}
		
		UpdateArrows();
		contentRect.RefreshLayout(false);
	}
	
	/// <summary>
	/// Registration with the input manager is what routes pointer events to OnReceiveInput.
	/// </summary>
	public void Start()
	{
		Gfx2DInputManager.RegisterInputReceiver(this);
		horizontalOffset =0;
		if (pagesListRect == null)
			pagesListRect = new List<Gfx2DRect>();
		else
			pagesListRect.Clear();
		
		for (int i = 0;  i < pagesList.Count ;i++)
		{
			pagesListRect.Add(pagesList[i].GetComponent<Gfx2DRect>());
		}
		
		OnUpdateLayout(true);
		
		if(onStart != null)
			onStart.Invoke();
	}
	
	
		
	public void DeactivateAllElementsInput()
	{
		if (pagesList == null || pagesList.Count <= 0)
			return;
		
		foreach (Gfx2DPageListItem mPageItem in pagesList)
		{
			if (mPageItem.itemList != null && mPageItem.itemList.Count > 0)
			{
				foreach (Gfx2DListItem item in mPageItem.itemList)
				{
					item.isSelectable = false;
				}
			}
		}
	}
		
	public void ActivateElementInput (int pageIndex, int nIndex)
	{
		if (IsValidPageIdx(pageIndex) && nIndex >= 0 && nIndex < pagesList[pageIndex].itemList.Count)
		{
			pagesList[pageIndex].itemList[nIndex].isSelectable = true;
		}
	}
	
	public void ActivateAllElementsInput()
	{
		if (pagesList == null || pagesList.Count <= 0)
			return;
		
		foreach (Gfx2DPageListItem mPageItem in pagesList)
		{
			if (mPageItem.itemList != null && mPageItem.itemList.Count > 0)
			{
				foreach (Gfx2DListItem item in mPageItem.itemList)
				{
					item.isSelectable = true;
				}
			}
		}
	}
	
	/// <summary>
	/// An out-of-range index is ignored, but a non-selectable page clears SelectedPageIndex to -1.
	/// Reselecting the current page does nothing, so onPageChanged fires only on an actual change.
	/// </summary>
	public void SelectPage(int itemIdx, bool bNotify)
	{
		if (itemIdx < 0 || itemIdx >= pagesList.Count)
			return;
		if (!pagesList[itemIdx].isSelectable)
		{
			SelectedPageIndex = -1;
			return;
		}
		if (itemIdx != SelectedPageIndex)
		{
			if (SelectedPageIndex >= 0 && SelectedPageIndex < pagesList.Count)
				pagesList[SelectedPageIndex].Select(false);
			SelectedPageIndex = itemIdx;
			if (SelectedPageIndex >= 0 && SelectedPageIndex < pagesList.Count)
				pagesList[SelectedPageIndex].Select(true);
			
			onPageChanged.Invoke();
		}
	}
	
	/// <summary>
	/// Indices refer to the selected page's items. An invalid or non-selectable index deselects the
	/// current item and leaves -1. A real change raises onPageChanged, the same event SelectPage
	/// uses.
	/// </summary>
	public void SelectItem(int itemIdx, bool bNotify)
	{
		if (SelectedPageIndex < 0 || SelectedPageIndex >= pagesList.Count)
			return;
		
		if (itemIdx < 0 || itemIdx >= pagesList[SelectedPageIndex].itemList.Count || !pagesList[SelectedPageIndex].itemList[itemIdx].isSelectable)
		{
			if (SelectedItemIndex >= 0 && SelectedItemIndex < pagesList[SelectedPageIndex].itemList.Count)
				pagesList[SelectedPageIndex].itemList[SelectedItemIndex].Select(false);
			SelectedItemIndex = -1;
			return;	
		}
		if (itemIdx != SelectedItemIndex)
		{
			if (SelectedItemIndex >= 0 && SelectedItemIndex < pagesList[SelectedPageIndex].itemList.Count)
				pagesList[SelectedPageIndex].itemList[SelectedItemIndex].Select(false);
			SelectedItemIndex = itemIdx;
			if (SelectedItemIndex >= 0 && SelectedItemIndex < pagesList[SelectedPageIndex].itemList.Count)
				pagesList[SelectedPageIndex].itemList[SelectedItemIndex].Select(true);

			onPageChanged.Invoke();
		}
	}
		
	/// <summary>
	/// The first drag delta is applied at once so the content follows the pointer from the start,
	/// and onStartScroll gets only its sign, -1 or 1.
	/// </summary>
	private void BeginHorizontalDrag(Vector2 startPos, Vector2 delta)
	{if(TutorialManager.Instance.IsMenuTutorialOnScreen())
		return;
		
		if (horizontalScroll != ScrollMode.none )
		{
			m_bIsScrolling = true;
			OnScroll(delta);
			this.onStartScroll.Invoke(Mathf.Sign(delta.x));
		}
	}
	
	/// <summary>
	/// In ascending mode a rightward drag of +20 lowers the offset by 20 and moves the content
	/// right. lastDeltaX is recorded in every mode because UpdatePagesPosX uses its sign to choose
	/// the snap direction.
	/// </summary>
	public void OnScroll(Vector2 delta)
	{
		if (horizontalScroll == ScrollMode.ascending)
		{
			horizontalOffset -= delta.x;
			this.onChangeScrollDirection.Invoke(Mathf.Sign(delta.x));
		}
		else if (horizontalScroll == ScrollMode.descending)
		{
			horizontalOffset += delta.x;
		}
		lastDeltaX = delta.x;
		OnUpdateLayout(false);
	}
	
	private void OnEndScroll()
	{
		UpdatePagesPosX();
	}
	
	private float startTime;
	/// <summary>
	/// Seconds the snap animation in Update takes to reach endPos.
	/// </summary>
	public float smoothTime = 0.3f;
    private Vector2 startPos;
    private Vector2 endPos;
    private bool slideToPos = false;
	private float lastDeltaX = 0f;
	
	/// <summary>
	/// deltaValue is how far the first visible page's left edge sits right of the mask's. After a
	/// leftward drag, the content moves left by deltaValue so that page aligns with the mask.
	/// Otherwise, with 500-wide pages and deltaValue 120, it moves right by 380, pushing that page
	/// to mask x + 500 so the page before it comes into view. Mathf.Sign(0) is 1, so a zero delta
	/// takes the second branch.
	/// </summary>
	private void UpdatePagesPosX()
	{
		if (horizontalScroll == ScrollMode.ascending)
		{
			int firstPageToShow = GetFirstVisiblePage();
			if (firstPageToShow == -1)
				return;
			
			// Actual content position on X
			startPos = contentRect.position;
			
			// First page to show on X
			Gfx2DRect firstPageToShowRect = pagesList[firstPageToShow].GetComponent<Gfx2DRect>();
			
			// Now we calculate the destination position of the list
			float deltaValue = firstPageToShowRect.position.x - maskRect.position.x;
			
			if (Mathf.Sign(lastDeltaX) == -1f)
			{
				endPos = contentRect.position - new Vector2(deltaValue,0);
			}
			else
				endPos = contentRect.position + new Vector2(firstPageToShowRect.size.x - deltaValue,0);
			
			// Keeps the snap from moving the content's left edge past the mask's left edge.
			if (endPos.x > maskRect.position.x)
				endPos.x = maskRect.position.x;
			
			
			slideToPos = true;
			startTime = Time.time;
		}
		SelectPage(GetFirstVisiblePage(), true);
	}
	
	
	 /// <summary>
	 /// Mathf.SmoothStep clamps t to [0, 1], so once smoothTime has elapsed x equals endPos.x and
	 /// the Approximately check ends the slide. With smoothTime 0.3, after 0.15 s t is 0.5 and x is
	 /// halfway.
	 /// </summary>
	 void Update()
	{
       if(slideToPos)
       {
           float t = (Time.time - startTime) / smoothTime;
           float x = Mathf.SmoothStep(startPos.x, endPos.x, t);
           contentRect.position = new Vector2(x, contentRect.position.y);
           contentRect.UpdateFromElement();
           // Keeps the offset consistent with the animated position so a drag begun mid-slide
           // starts from where the content is.
           horizontalOffset = Mathf.Abs(contentRect.position.x - maskRect.position.x);
		   
           if(Mathf.Approximately(contentRect.position.x, endPos.x))
           {
               slideToPos = false;
               contentRect.position = new Vector2(endPos.x, contentRect.position.y);
               contentRect.RefreshLayout(false);
               horizontalOffset = Mathf.Abs(contentRect.position.x - maskRect.position.x);
               onStopScroll.Invoke();
           }
			
			SelectPage(GetFirstVisiblePage(), true);
			
			UpdateArrows();
       }
	}
	
	/// <summary>
	/// Only a mostly horizontal movement starts scrolling: (30, 10) does, (10, 30) does not.
	/// </summary>
	private bool TestHorizontalDrag(Vector2 delta)
	{
		return ( Mathf.Abs(delta.x) > Mathf.Abs(delta.y));
	}
	
	
	public override bool OnReceiveInput(
		Gfx2DInputManager.InputChannel inputChannel, 
		Vector2 canvasPosition, 
		Gfx2DInputTypeEnum inputType)
	{
		ItemType arrowPressed = GetArrowFromPos(canvasPosition);
		// Over an arrow, only clicks and releases are handled. Any other input there returns false
		// before reaching the base class.
		if (IsInArrowPos(canvasPosition) || arrowPressed != ItemType.noArrow)
		{
			if (inputType != Gfx2DInputTypeEnum.click && inputType != Gfx2DInputTypeEnum.up)
				return false;
		}
		// Every handled case falls through to the base class call at the end.
		switch (inputType)	
		{
		case Gfx2DInputTypeEnum.down:
			m_bIsScrolling = false;
			m_bInLongPress = false;
			
			// Hit-testing reads pages and items from the pointer position, so the selection
			// follows the press location.
			int pageIndex = GetPageFromPos(canvasPosition);
			SelectPage(pageIndex, true);
			int itemIndex = GetItemFromPos(canvasPosition);
			SelectItem(itemIndex, true);
			if (itemSelection){
				this.onPressed.Invoke();

				//Sfx
				if(!IsInArrowPos(canvasPosition))
				{				
					if(IsValidPageIdx(SelectedPageIndex) && IsValidItemIdx(SelectedItemIndex))
					{
						
						if(this.pagesList[SelectedPageIndex].itemList[SelectedItemIndex].isDisabled)
						{		
							if(!playBtnDisabledSfxOnRelease)
							{
								// With playBtnDisabledSfxOnRelease set, the disabled sound waits
								// for the click branch instead.
								PlaySfx(SfxType.ItemDisabled);
							}
						}
						else
						{
							PlaySfx(SfxType.ItemPressed);
						}
					}
				}
			}
			
			// Capturing makes the following drag, up and cancel events come back to this control.
			Gfx2DInputManager.CaptureInput(this, this);
			break;
			
		case Gfx2DInputTypeEnum.cancelDrag:
			Gfx2DInputManager.ReleaseInput(this, this);
			// Cancelling stops scrolling without a snap, unlike up.
			m_bIsScrolling = false;
			break;
		
		case Gfx2DInputTypeEnum.up:
			Gfx2DInputManager.ReleaseInput(this, this);
			if (m_bIsScrolling)
			{
				// Only a release that ends a scroll triggers the page snap.
				OnEndScroll();
				m_bIsScrolling = false;
			}
			m_bInLongPress = false;
			break;
		
		case Gfx2DInputTypeEnum.click:
				if (arrowPressed != ItemType.noArrow)
				{					
						if( arrowPressed == ItemType.leftArrow)
						{				
							if(leftArrow.gameObject.activeInHierarchy)//Need to have this protection because we also use arrows just to update position and we do not want play sfx or call listener.
							{
								PlaySfx(SfxType.ItemPressed);
								onArrowPressed.Invoke();
							}
						}
						else if( arrowPressed == ItemType.rightArrow)
						{			
							if(rightArrow.gameObject.activeInHierarchy)//Need to have this protection because we also use arrows just to update position and we do not want play sfx or call listener.
							{
								PlaySfx(SfxType.ItemPressed);
								onArrowPressed.Invoke();
							}
						}
				}
				else
				if (!IsInArrowPos(canvasPosition))
				{
					SelectPage(GetPageFromPos(canvasPosition), true);
					SelectItem(GetItemFromPos(canvasPosition), true);
					if (itemSelection)
					{
						if(IsValidPageIdx(SelectedPageIndex) && IsValidItemIdx(SelectedItemIndex))
						{
						
							if(this.pagesList[SelectedPageIndex].itemList[SelectedItemIndex].isDisabled)
							{
								if(playBtnDisabledSfxOnRelease)
								{
									PlaySfx(SfxType.ItemDisabled);
								}
							}
							else
							{
								PlaySfx(SfxType.ItemReleased);
							}
							onReleased.Invoke();
						}
					}
				}
			
			break;
		
		case Gfx2DInputTypeEnum.longPress:
			int pageIndex1 = GetPageFromPos(canvasPosition);
			SelectPage(pageIndex1, true);
			
			int itemIndex1 = GetItemFromPos(canvasPosition);
			SelectItem(itemIndex1, true);
			if (itemLongPress)
			{
				// The flag blocks drag scrolling until the next down or up resets it.
				m_bInLongPress = true;
				onLongPress.Invoke();
			}
			break;
		case Gfx2DInputTypeEnum.beginDrag:
			if (!m_bInLongPress)
			{
				if (TestHorizontalDrag(inputChannel.deltaStart))
				{
					BeginHorizontalDrag(inputChannel.startPosition, inputChannel.deltaStart);
				}
			}
			break;
		case Gfx2DInputTypeEnum.drag:
			if(!m_bInLongPress)
			{
				if (m_bIsScrolling)
					OnScroll(inputChannel.delta);
			}
			break;
		
		case Gfx2DInputTypeEnum.endDrag:
			if (m_bIsScrolling)
				UpdatePagesPosX();
			break;
		}	
		
		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}
	
	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return true;
	}
	
	/// <summary>
	/// The left arrow is tested first, so it wins where the two overlap.
	/// </summary>
	public ItemType GetArrowFromPos(Vector2 pos)
	{
		if (horizontalScroll != ScrollMode.none)
		{
			if (leftArrow != null && leftArrow.GetRect().Contains(pos))
				return ItemType.leftArrow;
			if (rightArrow != null && rightArrow.GetRect().Contains(pos))
				return ItemType.rightArrow;
		}
		return ItemType.noArrow;
	}
	
	/// <summary>
	/// Both arrow rects must be assigned; if either is null, no position counts as an arrow area.
	/// </summary>
	public bool IsInArrowPos(Vector2 pos)
	{
		if (horizontalScroll != ScrollMode.none)
		{
			if (leftArrowRect!=null && rightArrowRect!=null)
			{
				if (leftArrowRect.GetRect().Contains(pos))
				return true;
				if (rightArrowRect.GetRect().Contains(pos))
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first page whose rect holds the point, or -1 outside contentRect. Rects are
	/// refreshed from transforms first so the hit test sees current positions during a slide.
	/// </summary>
	public int GetPageFromPos(Vector2 pos)
	{
		if (contentRect == null)
			return -1;
		
		if (!contentRect.GetRect().Contains(pos))
			return -1;
		
		Rect2D.UpdateFromTransformRecursive();
		
		Gfx2DLayoutGroup layoutGroup =  contentRect.GetComponent<Gfx2DLayoutGroup>();
		bool isReversed = layoutGroup.paddingSpacing < 0;
		
		int itemCount = pagesList.Count;
		
		for (int i=0; i<itemCount; i++) 
		{
			if (pagesList[i].GetComponent<Gfx2DRect>().IsCanvasPointInRect(pos)) 
			{
				return i;
			}
			
		}
		return -1;
	}
	
	/// <summary>
	/// Once the point falls in an item's rect, it must also fall in that item's selectionRect;
	/// otherwise -1 is returned without testing later items.
	/// </summary>
	public int GetItemFromPos(Vector2 pos)
	{
		if (contentRect == null)
			return -1;
		
		if (!contentRect.GetRect().Contains(pos))
			return -1;
		
		int page = GetPageFromPos(pos);
		
		if (page == -1)
			return -1;
		
		
		Rect2D.UpdateFromTransformRecursive();
		
		Gfx2DLayoutGroup layoutGroup =  contentRect.GetComponent<Gfx2DLayoutGroup>();
		bool isReversed = layoutGroup.paddingSpacing < 0;
		
		int itemCount = pagesList[page].itemList.Count;
		
		for (int i=0; i<itemCount; i++) 
		{
			if (pagesList[page].itemList[i].GetComponent<Gfx2DRect>().IsCanvasPointInRect(pos)) 
			{
				if (pagesList[page].itemList[i].selectionRect.IsCanvasPointInRect(pos)) 
				{
					return i;
				}
				return -1;
			}
			
		}
		return -1;
	}

	/// <summary>
	/// Content starts at the mask's size; the layout call may then resize it.
	/// </summary>
	public void UpdateSize()
	{
		contentRect.size = maskRect.size;
		contentRect.UpdateSize();
	}
	
	public void UpdatePosition()
	{
	}
	
	public bool HasVariableSize()
	{
		return false;
	}
	
	public bool HasVariableSpacing()
	{
		return false;
	}
	
	public virtual bool IsUpdatingChildren()
	{
		return false;
	}
	
	public enum ItemType
	{
		leftArrow,
		rightArrow,
		noArrow
	}
	private enum SfxType
	{
		ItemPressed = 1,
		ItemReleased = 2,
		ItemDisabled = 3
	}
	
	private void UpdateArrows()
	{
		if (horizontalScroll != ScrollMode.none)
		{
			if (leftArrow == null || rightArrow == null)
				return;
			
			// The left arrow is shown exactly when this is false, that is, when the content starts
			// left of the mask and page 0 is not the first visible page.
			bool bIsFirstElementVisible = (contentRect.position.x >= maskRect.position.x) || (pagesList != null && pagesList.Count > 0 && GetFirstVisiblePage() == 0);
			
			// Ends true only while content extends past both the mask's right edge and the right
			// arrow and the last page is not yet first visible; the right arrow is shown exactly
			// when it is true.
			bool bIsLastElementVisible = true;

			if ( contentRect.position.x + contentRect.size.x <= maskRect.position.x + maskRect.size.x  )
				bIsLastElementVisible  = false;
			else if ( contentRect.position.x + contentRect.size.x <= rightArrow.position.x)
				bIsLastElementVisible  = false;
			else if ( pagesList != null && pagesList.Count > 0 && GetFirstVisiblePage() == pagesList.Count - 1)
				bIsLastElementVisible  = false;
			
			if(bIsFirstElementVisible && !bIsLastElementVisible)
			{
				leftArrow.gameObject.SetActive(false);
				rightArrow.gameObject.SetActive(false);
			}
			else if(bIsFirstElementVisible && bIsLastElementVisible)
			{
				leftArrow.gameObject.SetActive(false);
				rightArrow.gameObject.SetActive(true);
			}
			else if(!bIsFirstElementVisible && !bIsLastElementVisible)
			{
				leftArrow.gameObject.SetActive(true);
				rightArrow.gameObject.SetActive(false);
			}
			else
			{
				leftArrow.gameObject.SetActive(true);
				rightArrow.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Each sound prefers the shared AudioManager clip. The component's own clip plays only when
	/// useCustomAudioIds is set or the shared clip is null, and only if it is assigned.
	/// </summary>
	private void PlaySfx(SfxType sfxType)
	{
		switch(sfxType)
		{
			case SfxType.ItemPressed:			
				if(AudioManager.Instance.btnDownSfx != null && !useCustomAudioIds)
				{
					AudioManager.Instance.btnDownSfx.Play();
				}	
				#region Development
				else if(btnDownSfx != null)
				{
					btnDownSfx.Play();
				}
				#endregion
				
				break;
				
			case SfxType.ItemReleased:
			
				if(AudioManager.Instance.btnUpSfx != null && !useCustomAudioIds)
				{
					AudioManager.Instance.btnUpSfx.Play();
				}
				#region Development
				else if(btnUpSfx != null)
				{
					btnUpSfx.Play();
				}
				#endregion
				
				break;
				
			case SfxType.ItemDisabled:
			
				if(AudioManager.Instance.btndisabled != null && !useCustomAudioIds)
				{
					AudioManager.Instance.btndisabled.Play();
				}
				#region Development
				else if(btnDisabledSfx != null)
				{
					btnDisabledSfx.Play();
				}
				#endregion
				
				break;
				
		}
	}
}
