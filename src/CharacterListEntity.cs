/*
 * Keeps an ordered list of one side's characters and mirrors it into an optional lite list widget,
 * so that index i in both refers to the same character. Unlike the card list, Refresh always
 * clears and rebuilds the widget. It then sets the ability state on every item; in a tutorial this
 * follows whether the matching player or enemy ability feature is unlocked. The remaining members
 * either forward queries to the logical list or push display changes to each widget item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterListEntity : Entity
{
	Gfx2DListCtrlLite ctrlLite;
	List<CharacterInstance> items;

	public CharacterListEntity(SideLogic sideLogic)
		: base(sideLogic)
	{
		ctrlLite = null;
		items = new List<CharacterInstance>();
	}

	/// <summary>
	/// Rejects null and duplicate characters. The widget receives the item only when one is
	/// attached, and refreshGraphics is passed to it unchanged.
	/// </summary>
	public void Add(CharacterInstance item, bool refreshGraphics = true)
	{
		Util.Assert(item != null);
		Util.Assert(!items.Contains(item));

		items.Add(item);
		
		if (ctrlLite != null)
		{
			ctrlLite.AddItem(new CharacterListItemData(item), refreshGraphics);
		}
	}
	
	public void AddAll(List<CharacterInstance> newItems)
	{
		// Adds every character without a per-item layout pass, then lays out the widget once.
		newItems.ForEach(ci => Add(ci, false));
		if (ctrlLite != null)
		{
			ctrlLite.Rect2D.RefreshLayout();
		}
	}
	
	public void Remove(CharacterInstance item)
	{
		Util.Assert(item != null);
		Util.Assert(items.Contains(item));

		// Removes by reference index, and the widget item at that same index is disposed to keep
		// both lists aligned.
		int index = items.FindIndex(it => object.ReferenceEquals(it, item));
		
		items.RemoveAt(index);

		if (ctrlLite != null)
		{
			ctrlLite.DisposeItem(index);
		}
	}

	public override void Refresh()
	{
		// We need this first, since widget don't keep data
		base.Refresh();

		if (ctrlLite != null)
		{
			// Always rebuilt from scratch, with no content comparison.
			ctrlLite.Clear();
			foreach (CharacterInstance charInst in items)
			{
				ctrlLite.AddItem(new CharacterListItemData(charInst), false);
			}
			ctrlLite.Rect2D.RefreshLayout();
		}

		bool bIsPlayer2 = (sideLogic == CardGameLogic.Instance.Player2);
		// In the tutorial, abilities stay off until that player's ability feature is unlocked.
		// Player 2 uses the enemy ability feature, everyone else the player one.
		if (CardGameLogic.Instance.GameType == CardGameType.TUTORIAL)
		{
			SetEnableAbility(TutorialManager.Instance.IsTutorialFeatureUnlocked(bIsPlayer2 ? TutorialManager.ProgressiveFeature.ENEMY_ABILITY : TutorialManager.ProgressiveFeature.PLAYER_ABILITY));
		}
		else
		{
			SetEnableAbility(true);
		}
	}
	
	/// <summary>
	/// Detaching clears the old widget. Refresh runs even when the same widget is passed again, so
	/// the widget is always rebuilt.
	/// </summary>
	public void SetWidget(Gfx2DListCtrlLite ctrlLite_)
	{
		if (ctrlLite != ctrlLite_)
		{
			if (ctrlLite_ == null && ctrlLite != null)
			{
				ctrlLite.Clear();
			}
			ctrlLite = ctrlLite_;
		}
		Refresh();
	}

	public bool TrueForAll(Predicate<CharacterInstance> predicate)
	{
		return items.TrueForAll(predicate);
	}

	public CharacterInstance this[int key] { get { return items[key]; } }

	public int Count
	{
		get { return items.Count; }
	}

	public List<CharacterInstance> Items
	{
		get
		{
			List<CharacterInstance> items_ = new List<CharacterInstance>();
			items_.AddRange(items); // Hopefully, a copy!
			return items_;
		}
	}

	public bool Contains(CharacterInstance charInst)
	{
		return items.Contains(charInst);
	}

	public List<CharacterInstance> FindAll(Predicate<CharacterInstance> predicate)
	{
		return items.FindAll(predicate);
	}
	
	public void ForEach(Action<CharacterInstance> action)
	{
		items.ForEach(action);
	}

	public override bool HasWidget()
	{
		return ctrlLite != null;
	}
	
	/// <summary>
	/// Filters the widget items through their character data rather than the logical list. Only
	/// living characters are kept, and NONE matches every subtype.
	/// </summary>
	public List<UISelectable> FindSelectableItems(CardSubType targetSubType)
	{
		if (!HasWidget())
		{
			return new List<UISelectable>();
		}
		
		List<Gfx2DListItem> charItems = ctrlLite.itemList.FindAll(charItem =>
		{
			CharacterInstance charInst = (charItem.data as CharacterListItemData).charInst;
			return charInst.IsAlive() && (targetSubType == CardSubType.NONE || targetSubType == charInst.asset.cardSubType);
		});
		
		return charItems.ConvertAll(charItem => charItem.gameObject.GetComponent<UISelectable>());
	}

	/// <summary>
	/// Looks the CardInstance up in the character list by reference. Returns null when it is not
	/// found, no widget is attached, or the item at that index is not a CharacterListItem.
	/// </summary>
	public CardListItem FindCardWidget(CardInstance charInst)
	{
		Util.Assert(charInst != null);
		int index = items.FindIndex(ci => object.ReferenceEquals(ci, charInst));
		if (index != -1)
		{
			if (ctrlLite != null)
			{
				CharacterListItem item = ctrlLite.itemList[index] as CharacterListItem;
				return item;
			}
		}
		return null;
	}

	public void RefreshSelection()
	{
		if (ctrlLite != null)
		{
			ctrlLite.itemList.ForEach(item => (item as CharacterListItem).Refresh());
		}
	}

	public bool IsPlayingEffects
	{
		get
		{
            // False when no widget or item list exists.
            if (ctrlLite == null || ctrlLite.itemList == null)
            {
                return false;
            }
			return Util.TrueForAny(ctrlLite.itemList, (item) => (item as CharacterListItem).m_IsPlayingEffects);
		}
	}

	public void SetEnableAbility(bool bValue = true)
	{
		if (ctrlLite != null)
		{
			ctrlLite.itemList.ForEach(il => (il as CardListItem).SetEnableAbility(bValue));
		}		
	}

	public void SetEnableStat(AttType attStat, bool bValue = true)
	{
		if (ctrlLite != null)
		{
			// Every widget item is cast to CharacterListItem by the foreach.
			foreach (CharacterListItem il in ctrlLite.itemList)
			{
				il.SetEnableStat(attStat, bValue);
			}
		}
	}

	public void SetActivePlayerName(bool bValue, string name)
	{
		if (ctrlLite != null)
		{
			ctrlLite.itemList.ForEach(il => (il as CharacterListItem).SetActivePlayerName(bValue, name));
		}
	}

    public void RefreshHighlight()
    {
        if (this.ctrlLite != null)
        {
            this.ctrlLite.itemList.ForEach(li => (li as CardListItem).RefreshLocked());
        }
    }
	/// <summary>
	/// With no widget attached, this warns and returns a fresh empty list.
	/// </summary>
	public List<Gfx2DListItem> ItemList
	{
		get 
		{
			if (ctrlLite != null) { return ctrlLite.itemList; }
			Util.WarnIllegal();
			return new List<Gfx2DListItem>();
		}
	}
}
