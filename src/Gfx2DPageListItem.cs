/*
 * Holds one page of list items inside a grid layout. It reuses hidden items from a pool before
 * cloning the template, and it keeps SelectedIndex consistent as items are removed. itemList
 * starts null and must be assigned before Clear, AddItem or DisposeItem run.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class Gfx2DPageListItem : Gfx2DListCustomItem
{
	public Gfx2DLayoutGroupGrid gridLayout;
	public Gfx2DListCustomItem templateItem;

	public Gfx2DRect contentRect;
	
	[HideInInspector] public List<Gfx2DListCustomItem> itemList = null;
	[HideInInspector] public Queue<Gfx2DListCustomItem> itemPool = new Queue<Gfx2DListCustomItem>();
	public int SelectedIndex
	{
		get; set;
	}

	public bool IsFull()
	{
		// The page counts as full once it holds columns × rows items. For example, a 3 × 4 grid is
		// full at 12.
		if(itemList == null || itemList.Count < gridLayout.columns*gridLayout.rows)
		{
			return false;
		}
		
		return true;
	}

	public void Clear()
	{
		foreach(var item in itemList)
        {
			// Removed items are hidden and pooled, not destroyed, so AddItem can reuse them.
			itemPool.Enqueue(item);

			item.gameObject.SetActive(false);
        }

		itemList.Clear();
		
		SelectedIndex = -1;
		
		if(templateItem != null)
		{
			templateItem.gameObject.SetActive(false);
		}
	}

	public void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout)
	{
		Gfx2DListCustomItem listItem = null;

		if (itemPool.Count > 0)
		{
			listItem = itemPool.Dequeue();
		}
		else
		{
			listItem = GameObject.Instantiate(templateItem);
		}
		
		Gfx2DRect rect = listItem.GetComponent<Gfx2DRect>();

		rect.SetParent(contentRect);

		// Moving the item to the last sibling makes its layout order match its position at the end
		// of itemList.
		rect._transform.SetAsLastSibling();

		listItem.gameObject.SetActive(true);
		
		itemList.Add(listItem);
		
		listItem.SetItem(itemData);
		// A reused pooled item may still look selected, so each added item is explicitly
		// deselected.
		listItem.Select(false);

		if(bRefreshLayout)
		{
			contentRect.RefreshLayout();
		}
	}

	public void DisposeItem(int itemIdx, bool refreshLayout = true)
	{
		Util.Assert(itemIdx >= 0 && itemIdx < itemList.Count);
		
		if(itemIdx < 0 || itemIdx >= itemList.Count)
        {
			return;
        }

		// Keeps the selection on the same item after removal. If index 5 is selected and item 2 is
		// removed, the selection becomes 4. Removing the selected item clears the selection.
		if(itemIdx == SelectedIndex)
        {
			SelectedIndex = -1;
        }
		else if(itemIdx < SelectedIndex)
        {
			SelectedIndex--;
        }

		itemPool.Enqueue(itemList[itemIdx]);
		itemList[itemIdx].gameObject.SetActive(false);
		itemList.RemoveAt(itemIdx);

		if(refreshLayout)
		{
			contentRect.RefreshLayout();
		}
	}

	public Gfx2DListItemData GetSelectedItemData()
	{
		// Returns null when nothing is selected or when the index is past the end of the list.
		if(SelectedIndex < 0 || SelectedIndex >= itemList.Count)
		{
			return null;
		}

		return itemList[SelectedIndex].data;
	}

	public Gfx2DListItem GetSelectedItem()
	{
		if(SelectedIndex < 0 || SelectedIndex >= itemList.Count)
		{
			return null;
		}
		
		return itemList[SelectedIndex];
	}

	public override void Select(bool bSelect)
	{
		if(bSelect == true)
		{
		}
	}
}
