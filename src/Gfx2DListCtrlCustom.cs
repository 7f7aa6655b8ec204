/*
 * A scrollable 2D list control. Items are pooled Gfx2DListItem objects parented under contentRect,
 * and contentRect is moved inside maskRect to scroll. Start registers the control with
 * Gfx2DInputManager, and events then arrive in OnReceiveInput. A down selects the item under the
 * pointer and captures input. A beginDrag either scrolls along the list axis or drags an item out
 * through the dragItem proxy. An up or cancelDrag releases input and finishes the drag or the
 * scroll. Offsets are clamped in UpdateLayoutHorizontal/Vertical, after which OnUpdateLayout
 * places the scroll bar and toggles the arrows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

[ExecuteInEditMode]
[RequireComponent (typeof(Gfx2DRect))]
public class Gfx2DListCtrlCustom : Gfx2DInputReceiverBase , IGfx2DLayoutComponent
{
	/// <summary>
	/// AddItem clones this when the pool is empty, and Clear hides it.
	/// </summary>
	public Gfx2DListItem templateItem;
	/// <summary>
	/// A single proxy shown while an item is dragged out. Its customData holds the source index in
	/// itemList, or -1 when no drag is active.
	/// </summary>
	public Gfx2DListItem dragItem;
	public Gfx2DListScrollBar scrollBar;

	/// <summary>
	/// Gates only onPressed, onReleased and the press sound. Items are selected on down, click and
	/// long press either way.
	/// </summary>
	public bool itemSelection=false;
	/// <summary>
	/// When set, a long press sets m_bInLongPress. That blocks beginDrag and drag handling until
	/// the next down or up.
	/// </summary>
	public bool itemLongPress = false;

	/// <summary>
	/// Allows dragging an item across the scroll axis into dragItem instead of scrolling.
	/// </summary>
	public bool dragOut=false;

	/// <summary>
	/// Sets which way the offset moves for a given input delta, and which end the content aligns to
	/// when it fits inside the mask.
	/// </summary>
	public enum ScrollMode
	{
		none=0,
		ascending=1,
		descending=2,
	}
	public ScrollMode verticalScroll=ScrollMode.none;
	/// <summary>
	/// Scroll distance. When content is larger than the mask, layout clamps it into [0, content
	/// size - mask size].
	/// </summary>
	public float verticalOffset=0.0f;
	public ScrollMode horizontalScroll=ScrollMode.none;
	public float horizontalOffset=0.0f;

	/// <summary>
	/// When set, the source item is deactivated while its proxy is dragged and reactivated when the
	/// drag ends.
	/// </summary>
	public bool hideDraggedItem=true;

	public UnityEvent onPressed=null;
	public UnityEvent onReleased=null;
	public UnityEvent onArrowPressed=null;
	public UnityEvent onSelectionChanged=null;
	public UnityEvent onLongPress=null;
	public UnityEvent onDrop=null;

	/// <summary>
	/// Removed items are parked here inactive, and AddItem reuses them before instantiating.
	/// </summary>
	[HideInInspector]
	public Queue<Gfx2DListItem> itemPool=new Queue<Gfx2DListItem>();

	/// <summary>
	/// Index into itemList, or -1 for no selection. Readers bounds-check it before use.
	/// </summary>
	public int SelectedIndex { get; set; }

	/// <summary>
	/// Set to the release position just before onDrop is invoked.
	/// </summary>
	public Vector2 dropCoord { get; set;  }

	[HideInInspector]
	public List<Gfx2DListItem> itemList;
	/// <summary>
	/// At most one of these two is set by a beginDrag, and that one decides what later drag and up
	/// events do.
	/// </summary>
	private bool m_bIsDragging = false;
	private bool m_bIsScrolling = false;
	private bool m_bInLongPress=false;

	public Gfx2DRect listRect = null;
	public Gfx2DRect maskRect=null;
	public Gfx2DRect contentRect=null;
	/// <summary>
	/// The arrow itself is what gets clicked. leftArrowRect is a wider area where presses and drags
	/// are ignored; see IsInArrowPos.
	/// </summary>
	[Tooltip("Left arrow should be outside the list")]
	public Gfx2DRect leftArrow=null;
	public Gfx2DRect leftArrowRect=null;
	[Tooltip("Right arrow should be outside the list")]
	public Gfx2DRect rightArrow = null;
	public Gfx2DRect rightArrowRect = null;

	public bool useCustomAudioIds = false;
	public AudioClipComponent btnDownSfx;
	public AudioClipComponent btnDisabledSfx;
	
	public Gfx2DRect dropTarget=null;	// if specified, a drop on this target will trigger the "onDrop" callback
	public List<Gfx2DRect> altDropTargets;	// if specified, drops on these targets will also trigger the "onDrop" callback
	/// <summary>
	/// The target that accepted the last drop. It is reset to null when a drag starts, and stays
	/// null when no targets are configured.
	/// </summary>
	public Gfx2DRect currentDropTarget
	{
		get
		{
			return m_crtDropTargetImpl;
		}
	}
	private Gfx2DRect m_crtDropTargetImpl=null;

	public bool allowNullSelection=false;

	/// <summary>
	/// Items go back to the pool rather than being destroyed. The selection drops to -1 without
	/// raising onSelectionChanged. The scroll bar is hidden until UpdateScrollBarPosition sees
	/// overflow again.
	/// </summary>
	public void Clear()
	{    
		foreach( Gfx2DListItem item in itemList )
		{
			itemPool.Enqueue( item ) ;	
			item.gameObject.SetActive( false ) ;
		}

		itemList.Clear() ;
		SelectedIndex=-1 ;
		if (templateItem!=null)
			templateItem.gameObject.SetActive (false);

		if (scrollBar != null)
			scrollBar.gameObject.SetActive (false);
	}

	/// <summary>
	/// Pass false for bRefreshLayout when adding many items, then refresh once at the end. A new
	/// item always starts unselected.
	/// </summary>
	public void AddItem( Gfx2DListItemData itemData, bool bRefreshLayout ) 
	{
		Gfx2DListItem listItem=null;
		if( itemPool.Count > 0 )
		{
			listItem=itemPool.Dequeue() ;
		}
		else
		{
			listItem=Object.Instantiate( templateItem ) ;
		}

		Gfx2DRect rect = listItem.GetComponent <Gfx2DRect> () ;
		// Moving the item to last sibling keeps the child order in step with itemList, where it is
		// appended, including for reused pooled items.
		rect.SetParent (contentRect);
		rect._transform.SetAsLastSibling ();
		listItem.gameObject.SetActive( true ) ;
		itemList.Add( listItem ) ;
		listItem.SetItem( itemData ) ;
		listItem.Select( false ) ;

		if( bRefreshLayout )
			contentRect.RefreshLayout() ;
	}

	/// <summary>
	/// Shifts SelectedIndex so it still points at the same item. With 5 selected, removing 2 gives
	/// 4, and removing 5 gives -1. An out-of-range index returns without change after the assert.
	/// </summary>
	public void DisposeItem( int itemIdx, bool refreshLayout=true )
	{
		Util.Assert(!(itemIdx<0 || itemIdx >= itemList.Count));

		if (itemIdx < 0 || itemIdx >= itemList.Count) {
			return;
		}

		if (itemIdx == SelectedIndex) {
			SelectedIndex = -1;
		} else if (itemIdx < SelectedIndex) {
			SelectedIndex--;
		}
		itemPool.Enqueue( itemList[itemIdx] ) ;
		itemList[itemIdx].gameObject.SetActive (false);

		itemList.RemoveAt (itemIdx);


		if( refreshLayout )
		{
			Rect2D.RefreshLayout() ;
		}
	}

	/// <summary>
	/// Returns null when nothing is selected or the stored index is out of range.
	/// </summary>
	public Gfx2DListItemData GetSelectedItemData()
	{
		if( SelectedIndex < 0 || SelectedIndex >= itemList.Count )
		{	
			return null ;
		}
			
		return itemList[SelectedIndex].data ;
	}

	public Gfx2DListItem GetSelectedItem()
	{
		if( SelectedIndex < 0 || SelectedIndex >= itemList.Count )
		{	
			return null ;
		}

		return itemList[SelectedIndex] ;
	}

	/// <summary>
	/// The result of GetArrowFromPos.
	/// </summary>
	public enum ItemType
	{
		leftArrow=0,
		rightArrow,
		noArrow,
	}

	/// <summary>
	/// Horizontal mode wins when both axes are set. The order matters: content is positioned first,
	/// then the scroll bar and the arrow visibility are computed from that new position.
	/// </summary>
	public void OnUpdateLayout(bool bUpdateMask)
	{
		if (horizontalScroll != ScrollMode.none)
			UpdateLayoutHorizontal (bUpdateMask);
		else if (verticalScroll != ScrollMode.none)
			UpdateLayoutVertical (bUpdateMask);

		UpdateScrollBarPosition();
		CheckMargins ();
		contentRect.RefreshLayout ();
	}

	/// <summary>
	/// Offsets are zeroed, so a list always starts at its first end. The mask is refreshed on this
	/// first layout.
	/// </summary>
	public void Start()
	{
		Gfx2DInputManager.RegisterInputReceiver (this);
		horizontalOffset = 0;
		verticalOffset = 0;
		OnUpdateLayout (true);
	}

	/// <summary>
	/// Content 500 wide, mask 200, offset 350: the offset is clamped to 300. Ascending then places
	/// content at mask.x - 300. Descending mirrors it to 500 - 200 - 300 = 0, so offset 0 shows the
	/// right end.
	/// </summary>
	private void UpdateLayoutHorizontal(bool bUpdateMask)
	{
		if( bUpdateMask )
		{
			maskRect.RefreshLayout();
		}

		float contentOffset=horizontalOffset;
		
		if( contentRect.size.x > maskRect.size.x )
		{
			if( contentOffset < 0.0f )
			{
				contentOffset=0.0f ;
				horizontalOffset=0.0f;
			}
			else if( contentOffset + maskRect.size.x > contentRect.size.x )
			{
				contentOffset=contentRect.size.x-maskRect.size.x ;
			}

			horizontalOffset=contentOffset;

			if( horizontalScroll == ScrollMode.descending )
			{
				contentOffset=contentRect.size.x-maskRect.size.x - contentOffset;
			}

			contentOffset=-contentOffset ;
		}
		else
		{	
			if( horizontalScroll == ScrollMode.ascending )
			{
				contentOffset=0 ;
			}
			else
			{
				contentOffset=maskRect.size.x-contentRect.size.x ;
			}

			horizontalOffset=contentOffset;
		}

		contentRect.position = maskRect.position + new Vector2( contentOffset, 0.0f );
	}
	
	/// <summary>
	/// Same clamping as the horizontal case, along y. When the mask is refreshed, content is first
	/// resized to the mask size, and an offset of 0 is stored when content fits.
	/// </summary>
	private void UpdateLayoutVertical(bool bUpdateMask)
	{
		if( bUpdateMask )
		{
			contentRect.size = maskRect.size ;
			maskRect.RefreshLayout();
		}

		float contentOffset=verticalOffset;
		
		if( contentRect.size.y > maskRect.size.y )
		{
			if( contentOffset < 0.0f )
			{
				contentOffset=0.0f ;
				verticalOffset=0.0f;
			}
			else if( contentOffset + maskRect.size.y > contentRect.size.y )
			{
				contentOffset=contentRect.size.y-maskRect.size.y ;
			}

			verticalOffset=contentOffset;

			if( verticalScroll == ScrollMode.descending )
			{
				contentOffset=contentRect.size.y-maskRect.size.y - contentOffset;
			}

			contentOffset=-contentOffset ;
		}
		else
		{	
			if( verticalScroll == ScrollMode.ascending )
			{
				contentOffset=0 ;
			}
			else
			{
				contentOffset=maskRect.size.y-contentRect.size.y ;
			}

			verticalOffset=0;
		}

		contentRect.position = maskRect.position + new Vector2( 0.0f, contentOffset );
	}

	/// <summary>
	/// Unselectable items cannot become the selection: SelectItem on one clears the selection
	/// instead.
	/// </summary>
	public void DeactivateAllElementsInput()
	{
		foreach( Gfx2DListItem item in itemList )
		{
			item.isSelectable= false;
		}
	}
	public void ActivateAllElementsInput()
	{
		foreach( Gfx2DListItem item in itemList )
		{
			item.isSelectable= true;
		}
	}
	/// <summary>
	/// nIndex must be a valid itemList index.
	/// </summary>
	public void ActivateElementInput( int nIndex )
	{		
		itemList[nIndex].isSelectable = true;
	}
	
	/// <summary>
	/// A negative index is ignored when allowNullSelection is false and the list is not empty, so
	/// tapping empty space keeps the selection. An unselectable target clears the selection without
	/// an event. Otherwise a changed index deselects the old item, selects the new one if in range,
	/// and raises onSelectionChanged. The same index does nothing.
	/// </summary>
	public void SelectItem( int itemIdx, bool bNotify )
	{
		if( allowNullSelection==false && itemIdx<0 && itemList.Count>0 )
		{
			// keep the current selection
			return ;
		}

		if( itemIdx >= 0 && itemIdx < itemList.Count && itemList[itemIdx].isSelectable==false )
		{
			if( SelectedIndex >= 0 && SelectedIndex < itemList.Count )
			{
				itemList[SelectedIndex].Select( false ) ;
			}
			SelectedIndex = -1;
			return ;
		}

		if( itemIdx != SelectedIndex )
		{
			if( SelectedIndex >= 0 && SelectedIndex < itemList.Count )
			{
				itemList[SelectedIndex].Select( false ) ;
			}

			SelectedIndex = itemIdx ;

			if( SelectedIndex >= 0 && SelectedIndex < itemList.Count )
			{
				itemList[SelectedIndex].Select( true ) ;
			}

			onSelectionChanged.Invoke() ;
		}
	}

	/// <summary>
	/// Starts a drag from code. The index is found by reference, and an item not in the list gives
	/// -1, which does nothing.
	/// </summary>
	public void FakeStartDragItem(Gfx2DListItem item){
		FakeStartDragItem (itemList.FindIndex (it =>
			object.ReferenceEquals(it,item)));
	}

	/// <summary>
	/// Mirrors StartDragging but sets neither isDragged nor m_bIsDragging. Input events therefore
	/// never move or end this drag; FakeEndDragItem must end it.
	/// </summary>
	public void FakeStartDragItem(int idx)
	{		
		if (idx >= 0 && idx < itemList.Count) {
			Gfx2DRect dragItemRect = dragItem.GetComponent<Gfx2DRect> ();
			Gfx2DRect itemRect = itemList [idx].GetComponent<Gfx2DRect> ();
			dragItemRect.gameObject.SetActive (true);
			dragItemRect.pivot = itemRect.pivot;
			dragItemRect.size = itemRect.size;
			dragItemRect.position = itemRect.position;

			dragItem.SetItem (itemList [idx].data);
			dragItem.customData = idx;
			dragItem.OnStartDrag ();

			if (hideDraggedItem) {
				Util.Assert (idx >= 0 && idx < itemList.Count);
				itemList [idx].gameObject.SetActive (false);
			}

			dragItemRect.UpdateFromElement ();
		}
	}

	public void FakeEndDragItem(){
		// The customData check makes repeated calls harmless, since the first call sets it back to
		// -1.
		if (dragItem != null && dragItem.customData != -1) {
			Gfx2DRect dragItemRect = dragItem.GetComponent<Gfx2DRect> ();

			int nCurrentlySelected = dragItem.customData;
			Util.Assert(nCurrentlySelected>=0 && nCurrentlySelected<itemList.Count) ;
			dragItem.OnEndDrag ();

			dragItemRect.UpdateFromElement ();
			dragItem.gameObject.SetActive (false);

			// the selection will remain in the "itemList" because this component owns the selection
			dragItem.customData = -1;

			if( hideDraggedItem )
			{
				itemList[nCurrentlySelected].gameObject.SetActive(true) ;
			}
		}
	}

	/// <summary>
	/// Only a draggable item under the start position begins a drag. The proxy copies its pivot,
	/// size and position so it sits exactly over it. Otherwise customData -1 tells callers that no
	/// drag started.
	/// </summary>
	private void StartDragging( Vector2 startPos )
	{
		int nStartDragIndex = GetItemFromPos( startPos ) ;
		if (nStartDragIndex >= 0 && itemList [nStartDragIndex].isDraggable) {			
			Gfx2DRect dragItemRect = dragItem.GetComponent<Gfx2DRect>();
			Gfx2DRect itemRect = itemList [nStartDragIndex].GetComponent<Gfx2DRect>();

			dragItemRect.gameObject.SetActive( true) ;
			dragItemRect.pivot = itemRect.pivot;
			dragItemRect.size = itemRect.size;
			dragItemRect.position = itemRect.position;			

			dragItem.isDragged = true;
			dragItem.SetItem (itemList [nStartDragIndex].data);
			dragItem.customData = nStartDragIndex  ;

			if( hideDraggedItem )
			{
				itemList[nStartDragIndex].gameObject.SetActive(false);
			}

			dragItem.OnStartDrag();

			dragItemRect.UpdateFromElement();

			Debug.Log ("StartDragging=" + gameObject.name);
		} else {
			dragItem.data = null ;
			dragItem.customData = -1 ;
		}

		m_crtDropTargetImpl=null ;
	}

	/// <summary>
	/// Horizontal motion on a vertical list is a drag-out, and on a horizontal list it is a scroll.
	/// The drag flag comes from whether StartDragging found an item.
	/// </summary>
	private void BeginHorizontalDrag(Vector2 startPos, Vector2 delta )
	{
		if( verticalScroll != ScrollMode.none )
		{
			m_bIsScrolling = false ;

			if( dragOut && dragItem != null )
			{
				StartDragging( startPos ) ;
				m_bIsDragging = dragItem.customData == -1 ? false : true ;
				// Applied at once so the proxy already reflects the movement made before the drag
				// threshold was reached.
				OnDrag( delta );
			}
			else
			{
				m_bIsDragging = false ;
			}	
		}
		else if( horizontalScroll != ScrollMode.none )
		{
			m_bIsDragging = false ;
			m_bIsScrolling = true;
			OnScroll( delta );			
		}
	}

	/// <summary>
	/// The mirror of BeginHorizontalDrag. On the first scroll step the scroll bar fades in, but
	/// only if content overflows the mask.
	/// </summary>
	private void BeginVerticalDrag(Vector2 startPos, Vector2 delta )
	{
		if( horizontalScroll != ScrollMode.none )
		{
			m_bIsScrolling = false ;
			if( dragOut && dragItem != null )
			{
				StartDragging( startPos ) ;
				m_bIsDragging = dragItem.customData == -1 ? false : true ;
				OnDrag( delta );
			}
			else
			{
				m_bIsDragging = false ;
			}	
		}
		else if( verticalScroll != ScrollMode.none )
		{
			m_bIsDragging = false ;

			if( m_bIsScrolling == false )
			{
				if( scrollBar != null )
				{
					if( horizontalScroll != ScrollMode.none )
					{
						if( contentRect.size.x > maskRect.size.x )
						{
							scrollBar.FadeIn() ;
						}
					}
					else if( verticalScroll != ScrollMode.none )
					{
						if( contentRect.size.y > maskRect.size.y )
						{
							scrollBar.FadeIn() ;
						}
					}
				}
			}

			m_bIsScrolling=true;
			OnScroll( delta );
		}
	}

	/// <summary>
	/// Used by arrow clicks, so it only acts in horizontal mode. The sign is the opposite of
	/// OnScroll: a right-arrow click of +mask/10 raises an ascending offset. With a 300-wide mask
	/// that is 30 per click.
	/// </summary>
	public void OnArrowScroll(Vector2 delta )
	{
		if (horizontalScroll == ScrollMode.none) {
			return;
		}

		if (horizontalScroll == ScrollMode.ascending) {
			horizontalOffset+= delta.x;
		} else if (horizontalScroll == ScrollMode.descending) {
			horizontalOffset-= delta.x;
		}

		OnUpdateLayout (false);
	}

	/// <summary>
	/// The offset moves against the input delta in ascending mode. Only one axis changes per call,
	/// checked vertical first, and clamping is left to the layout pass.
	/// </summary>
	public void OnScroll(Vector2 delta )
	{
		if( verticalScroll == ScrollMode.ascending )
		{
			verticalOffset -= delta.y;
		}
		else if( verticalScroll == ScrollMode.descending )
		{
			verticalOffset += delta.y;
		}else if( horizontalScroll == ScrollMode.ascending )
		{
			horizontalOffset -= delta.x;
		}
		else if( horizontalScroll == ScrollMode.descending )
		{
			horizontalOffset += delta.x;
		}

		OnUpdateLayout( false );
	}

	/// <summary>
	/// delta is measured from the drag start, so the proxy is placed at the source item's position
	/// plus the total movement, without accumulating.
	/// </summary>
	private void OnDrag( Vector2 delta )
	{
		int nStartDragIndex = dragItem.customData ;
		if( nStartDragIndex >= 0 )
		{
			Gfx2DRect dragItemRect = dragItem.GetComponent<Gfx2DRect>();
			Gfx2DRect itemRect = itemList[nStartDragIndex].GetComponent<Gfx2DRect>();

			dragItemRect.position = itemRect.position + delta ;

			dragItemRect.UpdateFromElement() ;
		}
	}

	/// <summary>
	/// Hides the proxy, then decides whether the release point counts as a drop. With no targets
	/// configured, any release counts. onDrop fires only on a real up, never on cancelDrag.
	/// </summary>
	private void OnEndDrag(Vector2 pos, bool bSuccess)
	{
		Debug.Log ("OnEndDrag=" + gameObject.name);

		dragItem.isDragged = false;
		dragItem.OnEndDrag();

		Gfx2DRect dragItemRect=dragItem.GetComponent<Gfx2DRect>() ;
		dragItemRect.UpdateFromElement() ;
		dragItem.gameObject.SetActive(false) ;

		bool bIsInDropTarget=false ;
		if( dropTarget == null && altDropTargets.Count==0 )	// there are no drop target specified so allow drops on this window
		{
			bIsInDropTarget=true;
		}
		else if( dropTarget != null && dropTarget.IsCanvasPointInRect( pos ) )
		{
			if( object.ReferenceEquals( dropTarget.gameObject, this.gameObject ) )
			{
				m_crtDropTargetImpl = dropTarget ;
				bIsInDropTarget=true ;		
			}
			else
			{
				if (!Rect2D.IsCanvasPointInRect (pos)) {
					m_crtDropTargetImpl = dropTarget;
					bIsInDropTarget = true;
				}
			}
		}else {
			// Reached when dropTarget is missing or was missed. The first alternate target that
			// accepts wins.
			foreach( Gfx2DRect dt in altDropTargets )
			{
				if( dt.IsCanvasPointInRect( pos ) )
				{
					if( object.ReferenceEquals( dt.gameObject, this.gameObject ) )
					{
						m_crtDropTargetImpl=dt ;
						bIsInDropTarget=true ;
						break;
					}
					else
					{
						if( !Rect2D.IsCanvasPointInRect(pos ) )
						{
							m_crtDropTargetImpl = dt ;
							bIsInDropTarget=true ;
							break ;
						}
					}
				}
			}
		}

		// The source item is reactivated before onDrop fires, so handlers see it visible again.
		if( hideDraggedItem )
		{
			int nStartDragIndex =dragItem.customData ;
			if( nStartDragIndex >= 0 )
			{
				Util.Assert(nStartDragIndex>=0 && nStartDragIndex<itemList.Count) ;
				itemList[nStartDragIndex].gameObject.SetActive(true) ;
			}
		}

		if( bIsInDropTarget && bSuccess )
		{			
			dropCoord=pos;
			onDrop.Invoke();
		}
	}

	/// <summary>
	/// Uses the same overflow condition as the fade-in in BeginVerticalDrag.
	/// </summary>
	private void OnEndScroll()
	{
		if (scrollBar != null) {
			if (horizontalScroll != ScrollMode.none) {
				if (contentRect.size.x > maskRect.size.x) {
					scrollBar.FadeOut ();
				}
			} else if (verticalScroll != ScrollMode.none) {
				if (contentRect.size.y > maskRect.size.y) {
					scrollBar.FadeOut ();
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the gesture should be treated as horizontal. On a vertical list, it is
	/// horizontal only for drag-out with |x| &gt; |y|. On a horizontal list, it is horizontal
	/// unless drag-out is on and |x| &lt; |y|. Otherwise the dominant axis wins. Example: a
	/// horizontal list with dragOut and delta (3,8) gives false, which leads to a drag-out.
	/// </summary>
	private bool TestHorizontalDrag(Vector2 delta )
	{
		float aspectRatio=1.0f;
		if( horizontalScroll==ScrollMode.none )
		{
			if( dragOut && dragItem!=null )
			{				
				if( Mathf.Abs(aspectRatio*delta.x) > Mathf.Abs(delta.y) )
					return true;
			}
			
			return false ;
		}
		else if( verticalScroll==ScrollMode.none )
		{
			if( dragOut && dragItem!=null )
			{				
				if( Mathf.Abs(delta.x) < Mathf.Abs(aspectRatio*delta.y) )
					return false;
			}
			
			return true ;
		}
		
		return Mathf.Abs(delta.x) > Mathf.Abs(delta.y);
	}

	/// <summary>
	/// Returns the base class result after handling the event.
	/// </summary>
	public override bool OnReceiveInput (Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		ItemType arrow = this.GetArrowFromPos (canvasPosition);
		// Over the arrows only clicks and releases are handled, so presses and drags there reach
		// other receivers.
		if( IsInArrowPos( canvasPosition ) || arrow != ItemType.noArrow )
		{
			if( inputType != Gfx2DInputTypeEnum.click && inputType != Gfx2DInputTypeEnum.up )
			{
				return false ;
			}
		}

		switch( inputType )
		{
			case Gfx2DInputTypeEnum.down:
				m_bIsDragging=false;
				m_bIsScrolling=false;
				m_bInLongPress=false;
			
				SelectItem( GetItemFromPos( canvasPosition ), true ) ;		

				if( itemSelection )
				{
					onPressed.Invoke() ;

					if( IsInArrowPos( canvasPosition)==false )
					{
						if( SelectedIndex >= 0 && SelectedIndex < itemList.Count )
						{
							PlayBtnDownSfx();
						}
					}
				}

				// Captures input so later drag and up events reach this list even after the
				// pointer leaves it.
				Gfx2DInputManager.CaptureInput( this, this ) ;
			break ;	

			case Gfx2DInputTypeEnum.cancelDrag  :
				Gfx2DInputManager.ReleaseInput( this, this ) ;
				if( m_bIsDragging )	
				{		
					OnEndDrag( inputChannel.position, false ) ;	
					m_bIsDragging=false;
				}
				m_bIsScrolling=false;
			break ;

			case Gfx2DInputTypeEnum.up:
				Gfx2DInputManager.ReleaseInput( this, this ) ;
				if( m_bIsDragging )	
				{		
					OnEndDrag( inputChannel.position, true ) ;	
					m_bIsDragging=false;
				}
				if( m_bIsScrolling )
				{
					OnEndScroll() ;
					m_bIsScrolling=false ;
				}

				m_bInLongPress=false;
			break ;

			case Gfx2DInputTypeEnum.click :
				// An arrow click always scrolls by a tenth of the mask width, but the sound and
				// onArrowPressed only fire while that arrow is shown.
				if (arrow != ItemType.noArrow) {
					if (arrow == ItemType.leftArrow) {
						if (leftArrow.gameObject.activeInHierarchy) {
							PlayBtnDownSfx();
							onArrowPressed.Invoke ();
						}
						OnArrowScroll (new Vector2 (-maskRect.width / 10, 0));
					} else if (arrow == ItemType.rightArrow) {
						if (rightArrow.gameObject.activeInHierarchy) {
							PlayBtnDownSfx();
							onArrowPressed.Invoke ();
						}
						OnArrowScroll (new Vector2 (maskRect.width / 10, 0));
					}
				} else {
					// A click in an arrow area outside the arrow itself is ignored.
					if (IsInArrowPos (canvasPosition)) {
						break;
					}

					SelectItem (GetItemFromPos (canvasPosition), true);
					if (itemSelection) {
						onReleased.Invoke ();
					}
				}
			break ;
			
			case Gfx2DInputTypeEnum.longPress :
				SelectItem( GetItemFromPos( canvasPosition ), true );

				if( itemLongPress )
				{
					m_bInLongPress = true ;
					onLongPress.Invoke() ;
				}

			break;

			// startPosition and deltaStart are used so the choice rests on the total movement
			// since the press.
			case Gfx2DInputTypeEnum.beginDrag :
				if( m_bInLongPress==false )
				{
					if( TestHorizontalDrag( inputChannel.deltaStart ) )
					{
						BeginHorizontalDrag( inputChannel.startPosition, inputChannel.deltaStart ) ;
					}
					else
					{
						BeginVerticalDrag( inputChannel.startPosition,  inputChannel.deltaStart ) ;
					}
				}
			break;

			// Scrolling consumes the per-event delta, while dragging uses the total delta from the
			// start, matching OnScroll and OnDrag.
			case Gfx2DInputTypeEnum.drag :
				if( m_bInLongPress==false)
				{
					if( m_bIsScrolling )
					{
						OnScroll( inputChannel.delta ) ;
					}
					else if( m_bIsDragging )
					{
						OnDrag( inputChannel.deltaStart ) ;						
					}
				}			
			break;

			case Gfx2DInputTypeEnum.endDrag :
			break;
		}
		
		return base.OnReceiveInput (inputChannel, canvasPosition, inputType);
	}

	/// <summary>
	/// Every input type is requested, including drags over arrows that OnReceiveInput then
	/// declines.
	/// </summary>
	public override bool RegisteredForEvent (Gfx2DInputTypeEnum inputType)
	{
		return true ;
	}

	/// <summary>
	/// Arrows only exist in horizontal mode, and the left arrow is tested first.
	/// </summary>
	public ItemType GetArrowFromPos(Vector2 pos)
	{
		if (horizontalScroll != ScrollMode.none) {
			if (leftArrow != null) {
				if (leftArrow.GetRect ().Contains (pos)) {
					return ItemType.leftArrow;
				}
			}

			if (rightArrow != null) {
				if (rightArrow.GetRect ().Contains (pos)) {
					return ItemType.rightArrow;
				}
			}
		}
		return ItemType.noArrow;
	}

	/// <summary>
	/// The arrow areas are tested only when both rects are assigned.
	/// </summary>
	public bool IsInArrowPos(Vector2 pos){
		if (horizontalScroll != ScrollMode.none) {
			if ( (leftArrowRect != null) && (rightArrowRect != null) ) {
				if (leftArrowRect.GetRect ().Contains (pos)) {
					return true;
				}

				if (rightArrowRect.GetRect ().Contains (pos)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns -1 outside contentRect. Rects are refreshed from transforms before hit-testing so
	/// the positions are current.
	/// </summary>
	public int GetItemFromPos(Vector2 pos)
	{
		if (contentRect == null)
			return -1;
		if (!contentRect.GetRect ().Contains (pos))
			return -1;
		Rect2D.UpdateFromTransformRecursive ();

		Gfx2DLayoutGroup layoutGroup = contentRect.GetComponent<Gfx2DLayoutGroup> ();
		// Negative spacing makes items overlap, so every hit is collected and the one with the
		// lowest zOffset wins. With zOffsets 2 and 1, the item with 1 is returned. Otherwise the
		// first hit in list order is returned.
		bool bNegative = layoutGroup.paddingSpacing < 0;
		if (bNegative) {
			List<Gfx2DRect> touched = new List<Gfx2DRect> ();
			int nItemCount = itemList.Count;
			for (int i = 0; i < nItemCount; ++i) {
				Gfx2DRect itRect = itemList [i].GetComponent<Gfx2DRect> ();
				if (itRect.IsCanvasPointInRect (pos)) {
					touched.Add (itRect);
				}
			}

			if (touched.Count <= 0)
				return -1;

			touched.Sort ((Gfx2DRect r1, Gfx2DRect r2) => {
				return r1.zOffset.CompareTo (r2.zOffset);		// select the farthest one
			});

			return itemList.FindIndex (r => object.ReferenceEquals (r.gameObject,touched [0].gameObject));
		} else {
			int nItemCount = itemList.Count;
			for (int i = 0; i < nItemCount; ++i) {
				Gfx2DRect itRect = itemList [i].GetComponent<Gfx2DRect> ();
				if (itRect.IsCanvasPointInRect (pos)) {
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// A layout callback. Content is reset to the mask size, and the scroll bar is told its
	/// orientation: horizontal whenever horizontalScroll is not none.
	/// </summary>
	public void UpdateSize()
	{
		contentRect.size = maskRect.size;
		contentRect.UpdateSize ();
		if (scrollBar != null) {
			Gfx2DListScrollBar.ScrollBarType type = horizontalScroll != 0 ?
				Gfx2DListScrollBar.ScrollBarType.Scroll_Bar_Horizontal : Gfx2DListScrollBar.ScrollBarType.Scroll_Bar_Vertical;
			scrollBar.OnUpdateParentSize (type);		
		}

	
	}

	/// <summary>
	/// A layout callback that re-lays out without refreshing the mask.
	/// </summary>
	public void UpdatePosition()
	{
		OnUpdateLayout (false);
	
	}

	/// <summary>
	/// Reports fixed size and spacing to the layout system.
	/// </summary>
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

	/// <summary>
	/// Only activates the scroll bar, and only when content overflows on an active axis. Clear is
	/// what hides it.
	/// </summary>
	private void UpdateScrollBarPosition()
	{
		if ( scrollBar != null) {
			
			if ((horizontalScroll != ScrollMode.none && contentRect.size.x > maskRect.size.x) ||
				(verticalScroll != ScrollMode.none && contentRect.size.y > maskRect.size.y)) {
				
				if (!scrollBar.isActiveAndEnabled) {
					scrollBar.gameObject.SetActive(true);
				}
				Gfx2DListScrollBar.ScrollBarType type = horizontalScroll != 0 ?
					Gfx2DListScrollBar.ScrollBarType.Scroll_Bar_Horizontal : Gfx2DListScrollBar.ScrollBarType.Scroll_Bar_Vertical;
				scrollBar.OnScroll (type, contentRect, maskRect);
			}
		}
	}

	/// <summary>
	/// An arrow is hidden when nothing lies beyond that edge. isLeft means the content's left edge
	/// is not left of the mask. isRight means the content's right edge fits inside the mask or does
	/// not pass rightArrow.x. Mask x 0 width 200 with content x -50 width 300 shows both arrows,
	/// unless rightArrow.x is at least 250.
	/// </summary>
	private void CheckMargins(){
		if (horizontalScroll != ScrollMode.none) {
			if (leftArrow == null || rightArrow == null) {
				return;
			}

			bool isLeft = contentRect.position.x >= maskRect.position.x;
			bool isRight = (contentRect.position.x + contentRect.size.x <= maskRect.position.x + maskRect.size.x)
				|| (contentRect.position.x + contentRect.size.x <= rightArrow.position.x);

			if (isLeft && isRight) {
				leftArrow.gameObject.SetActive (false);
				rightArrow.gameObject.SetActive (false);
			} else if (isLeft) {
				leftArrow.gameObject.SetActive (false);
				rightArrow.gameObject.SetActive (true);
			} else if (isRight) {
				leftArrow.gameObject.SetActive (true);
				rightArrow.gameObject.SetActive (false);
			} else {
				leftArrow.gameObject.SetActive (true);
				rightArrow.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// The shared AudioManager sound is preferred unless useCustomAudioIds is set. If it is not
	/// used, this list's own btnDownSfx plays when assigned.
	/// </summary>
	private void PlayBtnDownSfx() {
		if (AudioManager.Instance.btnDownSfx != null && !useCustomAudioIds) {
			AudioManager.Instance.btnDownSfx.Play();
		}
		else if (btnDownSfx != null) {
			btnDownSfx.Play ();
		}
	}
}
