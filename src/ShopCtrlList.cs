using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's horizontal list. Each category is a page; pageOffsets holds the scroll offset that
/// brings each page's first column to the left edge.
/// </summary>
public class ShopCtrlList : Gfx2DListCtrl
{
	[HideInInspector]
	public List<float> pageOffsets = new List<float>();

	/// <summary>
	/// Call once the list is laid out.
	/// </summary>
	public void ComputePageOffsets()
	{
		this.pageOffsets.Clear();
		float left = this.contentRect.GetRect().xMin;
		foreach (Gfx2DListItem item in this.itemList)
		{
			ShopListItemColumnData column = item.data as ShopListItemColumnData;
			ShopListItemDoubleRowData rows = item.data as ShopListItemDoubleRowData;
			if ((column != null && column.isFirstInCategory) || (rows != null && rows.isFirstInCategory))
			{
				this.pageOffsets.Add(item.Rect2D.GetRect().xMin - left);
			}
		}
	}
}
