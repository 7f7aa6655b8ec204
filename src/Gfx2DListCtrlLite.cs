/*
 * Keeps a plain list of items cloned from a template and parented under this object's own
 * Gfx2DRect, which Awake stores as contentRect. Items are created in AddItem and destroyed, not
 * pooled, by Clear and DisposeItem. The activate methods toggle each item's isSelectable flag.
 */
using UnityEngine;
using System.Collections.Generic;

    [ExecuteInEditMode]
    [RequireComponent(typeof(Gfx2DRect))]
	public class Gfx2DListCtrlLite : Gfx2DComponent
	{
		public enum ScrollMode
		{
			none,
			ascending,
			descending
		}

		public Gfx2DListItem templateItem;
		
		public Gfx2DRect contentRect
		{
			get;
			set;
		}

		[HideInInspector]
		public List<Gfx2DListItem> itemList;


		/// <summary>
		/// contentRect is fetched again so Clear works even if Awake has not run. Items are
		/// destroyed, not pooled, and hidden at once so the layout no longer counts them. Null
		/// entries are skipped.
		/// </summary>
		public void Clear()
		{
			contentRect = GetComponent<Gfx2DRect>();
			foreach (Gfx2DListItem item in itemList)
			{	
				if (item != null)
				{
					item.gameObject.SetActive(false);
					Util.Destroy(item.gameObject);
				}
				
			}			
			itemList.Clear();
			
			
			if (templateItem != null)
			{
				templateItem.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Each call clones the template, so the template itself should stay hidden; Clear hides
		/// it.
		/// </summary>
		public virtual void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout)
		{			
			Gfx2DListItem newItem = Instantiate(templateItem);
			newItem.GetComponent<Gfx2DRect>().SetParent(contentRect);
			newItem.gameObject.SetActive(true);
			
			itemList.Add(newItem);
			newItem.SetItem(itemData);
			
			newItem.Select(false);
			
			if (bRefreshLayout)
			{				
				contentRect.RefreshLayout();
			}
		}

		/// <summary>
		/// The item is unparented before it is destroyed, so a layout refresh no longer counts it
		/// even though Destroy in play mode is deferred. In edit mode DestroyImmediate is used
		/// instead, since Destroy does not run there.
		/// </summary>
		public void DisposeItem(int itemIdx, bool bRefreshLayout = true)
		{
			Util.Assert(itemIdx >= 0 && itemIdx < itemList.Count);
			
			if ( itemIdx < 0 || itemIdx >= itemList.Count) return;
			
			Gfx2DListItem item = itemList[itemIdx];
			
			itemList[itemIdx].gameObject.SetActive(false);
			
			itemList.RemoveAt(itemIdx);
			
			
			item.GetComponent<Gfx2DRect>().SetParent(null);
			
			if(Application.isPlaying)
			{
				Destroy(item.gameObject);
			}
			else
			{
				DestroyImmediate(item.gameObject);
			}
			
			if (bRefreshLayout)
			{
				contentRect.RefreshLayout();
			}
		}

		void Awake()
		{
			contentRect = GetComponent<Gfx2DRect>();
		}

		public void DeactivateAllElementsInput()
		{
			foreach (Gfx2DListItem item in itemList)
			{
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
		
		/// <summary>
		/// nIndex must be a valid index; the List indexer throws otherwise.
		/// </summary>
		public void ActivateElementInput (int nIndex)
		{
			itemList[nIndex].isSelectable = true;
		}
	}
