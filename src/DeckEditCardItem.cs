/*
 * Shows one card row in the deck editor list, or an empty slot, and handles tapping and dragging
 * it. SetItem fills the row from the card's assets and, while a menu tutorial is on screen, limits
 * dragging and selecting for some steps. The drag methods move the row in front while it is
 * dragged and put back the pivot and position recorded in SetItem. A tap marks a new card as seen
 * and passes the card and its new flag to the listener given in the item data.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Carries the tapped card and whether it was still marked new when tapped.
/// </summary>
public class UnityEventDeckEditTapItem : UnityEvent<UICardInstance, bool> {}

public class DeckEditCardItemData : Gfx2DListItemData
{
    public UICardInstance cardUIInst;
    public UnityAction<UICardInstance, bool> onTapEvent;
    /// <summary>
    /// The tap handler is optional; without one, taps still run base.OnTap and the seen marking.
    /// </summary>
    public DeckEditCardItemData(UICardInstance _cardIns, UnityAction<UICardInstance, bool> _onTapEvent = null)
    {
        cardUIInst = _cardIns;
        onTapEvent = _onTapEvent;
    }
}

public class DeckEditCardDragEvent : UnityEvent<DeckEditCardItem> {}

public class DeckEditCardItem : Gfx2DListItem
{
    public Gfx2DRect cardWidget;

    public CardInfoAsset cardInfoAsset;
    public Gfx2DMesh_Sprite portraitSprite;
    public Gfx2DMesh_Text title;
    public Gfx2DMesh_Text cost;

    public Gfx2DMesh_Text copies;
    public Gfx2DMesh_Sprite itemBackground;
    public Gfx2DRect emptySlot;

    /// <summary>
    /// A new event is created on each SetItem whose data has a handler. Data without a handler
    /// leaves the event from an earlier SetItem, if any, in place.
    /// </summary>
    private UnityEventDeckEditTapItem onDeckEditCardTap;

    /// <summary>
    /// Added to zOffset when a drag starts and subtracted when it ends. For example a zOffset of 0
    /// becomes -20 while dragging and 0 again afterwards.
    /// </summary>
    public float dragZOffset = -20;
    public DeckEditCardDragEvent onStartDrag = new DeckEditCardDragEvent();
    public DeckEditCardDragEvent onEndDrag = new DeckEditCardDragEvent();

    /// <summary>
    /// This pivot and the position below are recorded in SetItem and put back by OnEndDrag.
    /// </summary>
    private Vector2 orig_pivot = new Vector2(0,0);
    private Vector2 orig_posContent = new Vector2(0,0);

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        DeckEditCardItemData s_data = (DeckEditCardItemData)data;

        if(s_data.onTapEvent != null)
        {
            onDeckEditCardTap = new UnityEventDeckEditTapItem();
            onDeckEditCardTap.AddListener(s_data.onTapEvent);
        }

        // An empty slot can't be dragged or selected and returns before any card asset is read.
        if(s_data.cardUIInst == null)
        {
            emptySlot.gameObject.SetActive(true);
            cardWidget.gameObject.SetActive(false);
            isDraggable = false;
            isSelectable = false;
            return;
        }

        // if is in tutorial then check if card should be draggable
        if(TutorialManager.Instance != null && TutorialManager.Instance.IsMenuTutorialOnScreen()) 
        {
            this.isDraggable =  this.IsDraggableForTutorial(TutorialManager.Instance.CurrentMenuTutorialStep);
            this.isSelectable = this.IsSelectableForTutorial(TutorialManager.Instance.CurrentMenuTutorialStep);
        }
        else 
        {
            this.isDraggable = true;
            this.isSelectable = true;
        }

        emptySlot.gameObject.SetActive(false);
        cardWidget.gameObject.SetActive(true);

        // Records the card widget's position before any drag; OnEndDrag applies it to this item's
        // rect.
        orig_posContent = this.cardWidget.position;

        // The portrait is changed only when the face resource has a CardSmallPortraitComponent;
        // its material then comes from the resource's Gfx2DMesh_Sprite.
        GameObject faceRes = s_data.cardUIInst.Asset.faceResource.Acquire();
        if (faceRes != null)
        {

            CardSmallPortraitComponent comp = faceRes.GetComponent<CardSmallPortraitComponent>();
            if (comp != null)
            {
                portraitSprite.SetMaterial(faceRes.GetComponent<Gfx2DMesh_Sprite>().material);
                portraitSprite.SetSprite(comp.smallPortraitSprite);
            }
        }

        // background material
        itemBackground.SetMaterial(cardInfoAsset.GetClassDeckEditMaterial(s_data.cardUIInst.Asset.cardClass));

        itemBackground.SetSprite(cardInfoAsset.GetClassDeckEditItemSprite(s_data.cardUIInst.Asset.cardClass));
        orig_pivot = base.gameObject.GetComponent<Gfx2DRect>().pivot;

        title.SetText(Util.NormalString(s_data.cardUIInst.Asset.displayName));
        cost.SetText(s_data.cardUIInst.Asset.cost.ToString());

        copies.SetText(s_data.cardUIInst.NbOfCopies.ToString());
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
    }

    /// <summary>
    /// This overload only pushes the row forward. Each start must be matched by one OnEndDrag,
    /// which subtracts dragZOffset once.
    /// </summary>
    public override void OnStartDrag()
    {
        Gfx2DRect rectTr = base.GetComponent<Gfx2DRect>();
        rectTr.zOffset = rectTr.zOffset + dragZOffset;
        base.OnStartDrag();
    }

    public override void DestroyContentObjects()
    {
    }

    /// <summary>
    /// This overload also recentres the pivot to 0.5, 0.5 and moves the rect to orig_pos, so the
    /// row follows the drag point from its middle.
    /// </summary>
    public override void OnStartDrag(Vector2 orig_pos)
    {
        Gfx2DRect rectTr = base.GetComponent<Gfx2DRect>();

        rectTr.pivot = new Vector2(0.5f, 0.5f);
        rectTr.position = orig_pos;
        rectTr.zOffset = rectTr.zOffset + dragZOffset;
        rectTr.RefreshLayout();

        base.OnStartDrag();
    }

    /// <summary>
    /// Undoes both start overloads: it removes the z offset and puts back the recorded pivot and
    /// position.
    /// </summary>
    public override void OnEndDrag()
    {
        Gfx2DRect rectTr = base.GetComponent<Gfx2DRect>();
        rectTr.zOffset = rectTr.zOffset - dragZOffset;
        rectTr.pivot = orig_pivot;
        rectTr.position = orig_posContent;
        base.OnEndDrag();
    }

    public override void OnTap()
    {
        // While a menu tutorial is on screen and CanOpenDetailView is false for its step, a tap
        // does nothing. Only otherwise does the tap reach base and the listener.
        if(TutorialManager.Instance.IsMenuTutorialOnScreen() 
            && !CanOpenDetailView(TutorialManager.Instance.CurrentMenuTutorialStep)) 
        {

        }
        else 
        { 
            base.OnTap();

            // After base.OnTap, an empty slot or data of another type stops here, with no seen
            // marking and no event.
            DeckEditCardItemData data = this.data as DeckEditCardItemData;
            if(data == null || (data.cardUIInst == null )) 
            {
                return;   
            } 

            // The new flag is read before SetItemSeen clears it, so the listener gets true on the
            // first tap of a new card and false after that.
            bool isNewCard = NewObjectManager.Instance.IsNewItem(NewObjectManager.Object_Type.CARD, data.cardUIInst.asset.id);
            if(isNewCard)
            {
                NewObjectManager.Instance.SetItemSeen(NewObjectManager.Object_Type.CARD, data.cardUIInst.asset.id);
            }
            if (onDeckEditCardTap != null)
            {
                onDeckEditCardTap.Invoke(data.cardUIInst,isNewCard);
            }

            
        }
    }

    /// <summary>
    /// CanOpenDetailView also blocks the two remove steps, whose rows are dragged, not opened; the
    /// other two checks block the same four steps; keep them in sync when adding steps.
    /// </summary>
    public bool CanOpenDetailView(TutorialMenuStep step) 
    {
        switch (step)
        {
            case TutorialMenuStep.DECK_EDIT_TUT_REMOVE_CARD:
            case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD:
            case TutorialMenuStep.DECK_EDIT_TUT_ADD_CARD:
            case TutorialMenuStep.DECK_EDIT_TUT_DONE_BTN:
            case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD:
            case TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// SetItem calls this only while a menu tutorial is on screen. A false result keeps the row
    /// unselectable during the add and done steps.
    /// </summary>
    public bool IsSelectableForTutorial(TutorialMenuStep step)
    {
        switch (step)
        {
            case TutorialMenuStep.DECK_EDIT_TUT_ADD_CARD:
            case TutorialMenuStep.DECK_EDIT_TUT_DONE_BTN:
            case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD:
            case TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// It blocks the same four steps as IsSelectableForTutorial. The two remove steps return true,
    /// so those rows can still be dragged.
    /// </summary>
    public bool IsDraggableForTutorial(TutorialMenuStep step)
    {
        switch (step)
        {
            case TutorialMenuStep.DECK_EDIT_TUT_ADD_CARD:
            case TutorialMenuStep.DECK_EDIT_TUT_DONE_BTN:
            case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD:
            case TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD:
                return false;
            default:
                return true;
        }
    }
}
