/*
 * Keeps an ordered list of cards for one side and mirrors it into up to two list widgets, a lite
 * list and a hand list, whose item indices match the logical list one to one. Add and Remove
 * change the logical list first and then apply the same change to each attached widget. Refresh
 * rebuilds a widget only when its items no longer match or after SetWidget swapped it in.
 * Subscribers in addDelegates and removeDelegates, such as CardListEnumerator, are called before
 * each change so they can keep their own indices valid. After Add and Refresh, RefreshCtrlBunk
 * recomputes the hand widget's overlap spacing and z order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardListEntity : Entity
{
	/// <summary>
	/// Logical card order. Index i here is index i in the attached widget's itemList, which Remove,
	/// FindCardWidget and FindSelectableItems rely on.
	/// </summary>
	List<CardInstance> items;

	Gfx2DListCtrlLite ctrlLite;
	CardHandListCtrl ctrl;
	
	/// <summary>
	/// Passed into every CardListItemData built here; it also selects which tutorial hooks in Add
	/// fire and whether mana changes relock the items.
	/// </summary>
	EntityListItemData.OwnerType ownerType;

	
	public CardListEntity(SideLogic sideLogic_, EntityListItemData.OwnerType ownerType_)
		: base(sideLogic_)
	{
		ctrl = null;
		ctrlLite = null;
		items = new List<CardInstance>();

		ownerType = ownerType_;

		removeDelegates = new List<CardListEntity_RemoveItemDelegate>();
		addDelegates = new List<CardListEntity_AddItemDelegate>();
	}

	/// <summary>
	/// Remove delegates get the index the card still occupies, and add delegates get the card
	/// before it is appended.
	/// </summary>
	public List<CardListEntity_RemoveItemDelegate> removeDelegates;
	public List<CardListEntity_AddItemDelegate> addDelegates;


	public void Add(CardInstance item, bool refreshGraphics = true)
	{
		Util.Assert(item != null);
		Util.Assert(!items.Contains(item));

		// Runs before the append, so subscribers still see the list without the new card.
		addDelegates.ForEach(dlg => dlg(item));

		items.Add(item);

		// A count below 2 means this is the first card, so the manual placement below, which
		// asserts at least two widget items, is never reached.
		if (items.Count < 2)
		{
			// Forcing that, because hand is an horizontal list - no need to manually handle change in position.
			refreshGraphics = true;
		}
		
		if (ctrlLite != null)
		{
			ctrlLite.AddItem(new CardListItemData(item, ownerType), refreshGraphics);
		}
		if (ctrl != null)
		{
			ctrl.AddItem(new CardListItemData(item, ownerType), refreshGraphics);
		}

		// Without a full layout pass, only the newest widget item is positioned by hand.
		if (!refreshGraphics && HasWidget())
		{
			RefreshLayoutLastAddedManual();
		}

		// Updates overlap spacing and z order now; a full refresh lays out again with the new spacing.
		RefreshCtrlBunk(refreshGraphics);

		// Tutorial actions
		if (ownerType == EntityListItemData.OwnerType.HAND)
		{
			// In a tutorial, a card entering the hand validates and triggers the current stage;
			// otherwise only the contextual draw checkpoint fires.
			if (LevelManager.Instance.GameType == CardGameType.TUTORIAL)
			{
				TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.ENTER_HAND);
				TutorialManager.Instance.OnStageEvent(TutorialBattle.Trigger.ON_DRAW_CARD, this.sideLogic, item);
			}
			else
			{
				TutorialManager.Instance.OnContextualEvent(TutorialContextualAsset.TriggerCheckpoint.DRAW_CARD);
			}
		}

		// Both in-game owner types validate the same tutorial step.
		if (ownerType == EntityListItemData.OwnerType.INGAME || ownerType == EntityListItemData.OwnerType.INGAME_ENC)
		{
			TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.ENTER_INGAME);
		}
	}


	/// <summary>
	/// Places only the newest widget item instead of laying out the whole list. Card size is 0.69
	/// times the widget height by the widget height. In a horizontal layout, item n-1 is put at
	/// widget.position plus (n-1) times (width + paddingSpacing) along x. Example: height 100,
	/// paddingSpacing -10 and 4 items give a 69 by 100 card at x offset 3 * (69 - 10) = 177. A grid
	/// layout instead relays out the whole widget.
	/// </summary>
	void RefreshLayoutLastAddedManual()
	{
		Gfx2DRect widget = (ctrlLite != null ? ctrlLite.Rect2D : ctrl.Rect2D);
		// Hack: assuming fixed size of cards in hand...
		Vector2 size = new Vector2(widget.height * 0.69f, widget.height);

		Gfx2DRect gfxLastAdded = null;
		int lastAddedIndex = -1;
		if (ctrlLite != null)
		{
			// The count is taken after the append, so the new item sits at Count - 1.
			lastAddedIndex = ctrlLite.itemList.Count;
			Util.Assert(lastAddedIndex >= 2);
			gfxLastAdded = ctrlLite.itemList[lastAddedIndex - 1].Rect2D;
		}
		if (ctrl != null)
		{
			lastAddedIndex = ctrl.itemList.Count;
			Util.Assert(lastAddedIndex >= 2);
			gfxLastAdded = ctrl.itemList[lastAddedIndex - 1].Rect2D;
		}
		Util.Assert(gfxLastAdded != null);

		Gfx2DLayoutGroupHorizontal horizontal = (ctrlLite != null ? ctrlLite.GetComponent<Gfx2DLayoutGroupHorizontal>() : ctrl.GetComponent<Gfx2DLayoutGroupHorizontal>());
		Gfx2DLayoutGroupGrid grid = (ctrlLite != null ? ctrlLite.GetComponent<Gfx2DLayoutGroupGrid>() : ctrl.GetComponent<Gfx2DLayoutGroupGrid>());

		if (horizontal != null)
		{
			gfxLastAdded.size = size;
			gfxLastAdded.position = widget.position + (lastAddedIndex - 1) * (new Vector2(size.x + horizontal.paddingSpacing, 0));
			gfxLastAdded.RefreshLayout();
		}
		else if (grid != null)
		{
			widget.RefreshLayout();
		}
	}


	/// <summary>
	/// Skips the per-card layout pass and runs a single one per attached widget at the end; an
	/// empty list still triggers that pass.
	/// </summary>
	public void AddAll(List<CardInstance> newItems)
	{
		newItems.ForEach(ci => Add(ci, false));
		if (ctrlLite != null)
		{
			ctrlLite.Rect2D.RefreshLayout();
		}
		if (ctrl != null)
		{
			ctrl.Rect2D.RefreshLayout();
		}
	}
	
	public void Remove(CardInstance item)
	{
		Util.Assert(item != null);
		Util.Assert(items.Contains(item));

		// The index is found by reference and read before removal, so delegates and DisposeItem
		// address the same slot and widget order stays aligned.
		int index = items.FindIndex(it => object.ReferenceEquals(it, item));
		
		removeDelegates.ForEach(dlg => dlg(index));
		
		items.RemoveAt(index);

		if (ctrlLite != null)
		{
			ctrlLite.DisposeItem(index);
		}
		if (ctrl != null)
		{
			ctrl.DisposeItem(index);
		}
		// Any open detail view for the removed card is cancelled.
		CardGameLogic.Instance.widget.cardDetails.CancelDetailFor(item);
	}

	public List<CardInstance> Items
	{
		get
		{
			// Returns a new list, so callers can add or remove entries without touching this
			// entity's order.
			return items.ConvertAll(ci => ci);
		}
	}

	public List<CardInstance> ValidItems
	{
		get
		{
			// Keeps only the cards for which CanPlayCard with its default purpose returns OK.
			return Items.FindAll(ci => sideLogic.CanPlayCard(ci) == SideLogic.PlayCardStatus.OK);
		}
	}

	public List<CardInstance> ValidAttackItems
	{
		get
		{
			// Same filter as ValidItems, but checked for the manual attack purpose.
			return Items.FindAll(ci => 
			{
				SideLogic.PlayCardStatus status = sideLogic.CanPlayCard(ci, SideLogic.PlayCardPurpose.MANUAL_ATTACK);
				return status == SideLogic.PlayCardStatus.OK;
			}
			);
		}
	}

	public CardInstance this[int key] { get { return items[key]; } }	

	public bool Contains(CardInstance cardInst)
	{
		return items.Contains(cardInst);
	}
	
	public int Count
	{
		get { return items.Count; }
	}

	CardInstance GetCardFromItemGFX(Gfx2DListItem itemGfx)
	{
		CardListItemData itemData = (itemGfx.data as CardListItemData);
		Util.Assert(itemData != null);
		return itemData.cardInst;
	}

	/// <summary>
	/// Matches only if counts are equal and every position holds the same card by reference. A
	/// reordering also counts as different and makes Refresh rebuild.
	/// </summary>
	bool SameContent(List<Gfx2DListItem> itemsGfx, List<CardInstance> itemsLogic)
	{
		if (itemsGfx.Count != itemsLogic.Count) { return false; }
		int count = itemsGfx.Count;
		for (int i = 0; i < count; ++i)
		{
			if (CardTools.GetCardFromListItem(itemsGfx[i] as CardListItem) != itemsLogic[i]) { return false; }
		}
		return true;
	}

	/// <summary>
	/// Used by FindSelectableItems: ACTIVE selects entities with an ATTACK attribute, PASSIVE those
	/// without one, BOTH all of them, and NONE none.
	/// </summary>
	public enum EntitySelType
	{
		NONE   = -1,
		ACTIVE = 0,
		PASSIVE = 1,
		BOTH = 2,
	}

	public override void Refresh()
	{
		// We need this first, since widget don't keep data
		base.Refresh();

		if (ctrlLite != null)
		{
			// Rebuilds when forced by SetWidget or when the items differ; otherwise it only
			// refreshes each item's locked state and layout.
			if (bForceRefresh || !SameContent(ctrlLite.itemList, items))
			{
				ctrlLite.Clear();
				foreach (CardInstance cardInst in items)
				{
					ctrlLite.AddItem(new CardListItemData(cardInst, ownerType), false);
				}
				ctrlLite.Rect2D.RefreshLayout();
			}
			else
			{
				ctrlLite.itemList.ForEach(item => (item as CardListItem).RefreshLocked());
				ctrlLite.Rect2D.RefreshLayout(false);
			}
		}
		if (ctrl != null)
		{
			if (bForceRefresh || !(SameContent(ctrl.itemList, items)))
			{
				ctrl.Clear();
				foreach (CardInstance cardInst in items)
				{
					ctrl.AddItem(new CardListItemData(cardInst, ownerType), false);
				}
				// Both branches end by recomputing hand spacing and z order with a full layout, so
				// a relock also reapplies the overlap.
				RefreshCtrlBunk(true);
			}
			else
			{
				ctrl.itemList.ForEach(item => (item as CardListItem).RefreshLocked());
				RefreshCtrlBunk(true);
			}
		}
	}

	/// <summary>
	/// When the cards would overflow contentRect, the spacing becomes negative so they overlap.
	/// Example: width 400, height 100 gives card width 69. Seven cards need 483, an overshoot of
	/// 83, so spacing is -83 / 6, about -13.8, and the last card ends at the right edge. Each later
	/// card gets a z offset 2.5 lower than the one before it. With one card or none, spacing and z
	/// are left untouched, which also avoids dividing by Count - 1 = 0.
	/// </summary>
	void RefreshCtrlBunk(bool bRefreshLayout)
	{
		if (ctrl == null)
		{
			return;
		}

		if (ctrl.itemList.Count > 1)
		{
			Gfx2DRect widget = ctrl.contentRect;

			// Hack: assuming fixed size of cards in hand...
			float width = widget.height * 0.69f;
			float overshoot = width * ctrl.itemList.Count - widget.width;
			if (overshoot > 0)
			{
				Gfx2DLayoutGroupHorizontal horizontal = ctrl.contentRect.GetComponent<Gfx2DLayoutGroupHorizontal>();
				horizontal.paddingSpacing = -overshoot / (ctrl.itemList.Count - 1);

				float zOffsetFor = 0f;
				foreach (Gfx2DListItem itemGfx in ctrl.itemList)
				{
					itemGfx.GetComponent<Gfx2DRect>().zOffset = widget.zOffset + widget.childrenZOffset - zOffsetFor;
					zOffsetFor += 2.5f;
				}
			}
			else 
			{
				Gfx2DLayoutGroupHorizontal horizontal = ctrl.contentRect.GetComponent<Gfx2DLayoutGroupHorizontal>();
				horizontal.paddingSpacing = 0f;

				float zOffsetFor = 0f;
				foreach (Gfx2DListItem itemGfx in ctrl.itemList)
				{
					itemGfx.GetComponent<Gfx2DRect>().zOffset = widget.zOffset + widget.childrenZOffset - zOffsetFor;
					zOffsetFor += 2.5f;
				}
			}
		}

		if (bRefreshLayout)
		{
			ctrl.Rect2D.RefreshLayout();
		}
	}

	/// <summary>
	/// True only during the Refresh call SetWidget makes after swapping the widget, so that the new
	/// widget is rebuilt even if SameContent would match.
	/// </summary>
	private bool bForceRefresh = false;
	
	/// <summary>
	/// Detaching clears the old widget's items. Passing the widget already attached only refreshes
	/// it, with no forced rebuild.
	/// </summary>
	public void SetWidget(Gfx2DListCtrlLite ctrlLite_)
	{
		bForceRefresh = false;
		if (ctrlLite != ctrlLite_)
		{
			if (ctrlLite_ == null && ctrlLite != null)
			{
				ctrlLite.Clear();
			}
			ctrlLite = ctrlLite_;
			bForceRefresh = true;
		}
		Refresh();
		bForceRefresh = false;
	}
	
	public void SetWidget(CardHandListCtrl ctrl_)
	{
		bForceRefresh = false;
		if (ctrl != ctrl_)
		{
			if (ctrl_ == null && ctrl != null)
			{
				ctrl.Clear();
			}
			ctrl = ctrl_;
			bForceRefresh = true;
		}
		Refresh();
		bForceRefresh = false;
	}

	void RefreshItemsLocked()
	{
		if (ctrlLite != null)
		{
			ctrlLite.itemList.ForEach(item => (item as CardListItem).RefreshLocked());
		}
		if (ctrl != null)
		{
			ctrl.itemList.ForEach(item => (item as CardListItem).RefreshLocked());
		}
	}

	/// <summary>
	/// Only mana changes on a hand list refresh the items' locked state; other attributes and
	/// owners are ignored.
	/// </summary>
	public void OnAttributeChanged(AttributeInstance attrib, int delta, int oldValue, ModificationType modType)
	{
		if (attrib.type == AttType.MANA && ownerType == EntityListItemData.OwnerType.HAND)
		{
			RefreshItemsLocked();
		}
	}

	
	public override bool HasWidget()
	{
		return ctrl != null || ctrlLite != null;
	}
	
	/// <summary>
	/// Uses the shared index to pick the widget item, preferring the lite list when both are
	/// attached. Returns null when the card is absent, no widget is attached, or the item is not a
	/// CardListItem.
	/// </summary>
	public CardListItem FindCardWidget(CardInstance cardInst)
	{
		Util.Assert(cardInst != null);
		int index = items.FindIndex(ci => object.ReferenceEquals(ci, cardInst));
		if (index != -1)
		{
			if (ctrlLite != null)
			{
				CardListItem item = ctrlLite.itemList[index] as CardListItem;
				return item;
			}
			if (ctrl != null)
			{
				CardListItem item = ctrl.itemList[index] as CardListItem;
				return item;
			}
		}
		return null;
	}

	public CardListItem FindCardWidget(string id)
	{
		return FindCardWidget(FindCard(id));
	}

	public CardInstance FindCard(string id)
	{
		// Returns the first card whose UIIdentifiable id equals the given one, or null.
		return items.Find(ci => ((UIIdentifiable)ci).GetID() == id);
	}
	
	/// <summary>
	/// Prefers the lite list; with no widget it returns a fresh empty list on every call.
	/// </summary>
	public List<Gfx2DListItem> ItemList
	{
		get 
		{
			if (ctrlLite != null) { return ctrlLite.itemList; }
			if (ctrl != null) { return ctrl.itemList; }
			return new List<Gfx2DListItem>();
		}
	}

	/// <summary>
	/// Walks the logical list and reads the UISelectable at the same index in ItemList. Dead
	/// entities are skipped when bOnlyAlive is set, and a subtype of NONE disables the subtype
	/// filter.
	/// </summary>
	public List<UISelectable> FindSelectableItems(EntitySelType entSelType, CardSubType targetSubType, bool bOnlyAlive)
	{
		if (!HasWidget())
		{
			return new List<UISelectable>();
		}
		
		List<UISelectable> itemsSelectable = new List<UISelectable>();
		
		for (int i = 0; i < items.Count; ++i)
		{
			EntityInstance entityInst = items[i];

			if (bOnlyAlive && !entityInst.IsAlive())
			{
				continue; // try again
			}

			if (targetSubType != CardSubType.NONE)
			{
				CardInstance cardInst = entityInst as CardInstance;
				if (cardInst != null && cardInst.asset.cardSubType != targetSubType)
				{
					continue; // try again
				}
			}

			UISelectable uisel = ItemList[i].GetComponent<UISelectable>();
			Util.Assert(uisel != null);

			switch (entSelType)
			{
			case EntitySelType.ACTIVE:
				if (entityInst.FindAttribute(AttType.ATTACK) != null)
				{
					itemsSelectable.Add(uisel);
				}
				break;
			case EntitySelType.PASSIVE:
				if (entityInst.FindAttribute(AttType.ATTACK) == null)
				{
					itemsSelectable.Add(uisel);
				}
				break;
			case EntitySelType.BOTH:
				itemsSelectable.Add(uisel);
				break;
			default:
				break;
			}
		}
		return itemsSelectable;
	}

	public bool IsPlayingEffects
	{
		get
		{
			// False when no widget is attached, since ItemList is then empty.
			return Util.TrueForAny(ItemList, (item) => (item as CardListItem).m_IsPlayingEffects);
		}
	}

	public List<CardInstance> CollectCorpses()
	{
		// Built from the copy in Items, so callers can Remove each returned card while looping
		// over the result.
		return Items.FindAll(c => !c.IsAlive());
	}

	public void ForEach(Action<CardInstance> action)
	{
		items.ForEach(action);
	}

	/// <summary>
	/// The returned enumerator subscribes to this list's delegates and unsubscribes in Dispose.
	/// </summary>
	public IEnumerator<CardInstance> GetEnumerator(CardListEnumerator.FilterCardType filterCardType)
	{
		return new CardListEnumerator(this, filterCardType);
	}


    public void RefreshHighlight()
    {
        if (this.ctrlLite != null || this.ctrl != null)
        {
            this.ItemList.ForEach(li => (li as CardListItem).RefreshLocked());
        }
    }
}
