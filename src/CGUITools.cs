/*
 * Computes the canvas position where the next item of a list would sit. The public overload looks
 * for a Gfx2DListCtrlLite or a Gfx2DListCtrl on the given rect. The lite control is checked first,
 * then the full one. Each looks for a horizontal or grid layout group and hands it, with the item
 * list and an origin rect, to a layout-specific overload. That overload derives the spot from the
 * slot index, the first item's size, the padding and the spacing. When the rect carries neither
 * list control, the rect's own position is returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGUITools
{
	private static Vector2 FindFreeSpotInList(List<Gfx2DListItem> itemList, Gfx2DRect contentRect, Gfx2DLayoutGroupHorizontal horizontalLayout, bool alreadyAdded)
	{
		Util.Assert(itemList != null && contentRect != null && horizontalLayout != null);

		// When alreadyAdded is set, the new item is already counted in itemList, so its slot is
		// Count - 1; e.g. 3 items with alreadyAdded true gives slot 2, false gives slot 3.
		int freeIndex = itemList.Count + (alreadyAdded ? -1 : 0);

      	// Every item is taken to be as wide as the first one; for slot 0 there may be no item to
      	// measure, so the width is 0.
      	float w = freeIndex <= 0 ? 0 : itemList[0].GetComponent<Gfx2DRect>().size.x;

		float padding = horizontalLayout == null ? 0.0f : horizontalLayout.paddingLeft;
		float spacing = horizontalLayout == null ? 0.0f : horizontalLayout.paddingSpacing;
      	// Example: position.x 10, padding 5, width 100, spacing 4, slot 2 gives 10 + 5 + 104 * 2 -
      	// 4 = 219; the trailing minus spacing applies at slot 0 as well.
      	float startX = contentRect.position.x + padding + (w + spacing) * freeIndex - spacing;
      	float startY = contentRect.position.y;

      	return new Vector2() { y = startY, x = startX };
	}

	private static Vector2 FindFreeSpotInList(List<Gfx2DListItem> itemList, Gfx2DRect contentRect, Gfx2DLayoutGroupGrid gridLayout, bool alreadyAdded)
	{
		Util.Assert(itemList != null && contentRect != null && gridLayout != null);

		int freeIndex = itemList.Count + (alreadyAdded ? -1 : 0);

		float w = freeIndex <= 0 ? 0 : itemList[0].GetComponent<Gfx2DRect>().size.x;
		float h = freeIndex <= 0 ? 0 : itemList[0].GetComponent<Gfx2DRect>().size.y;
		// The slot is split into column and row, e.g. slot 7 with 3 columns gives column 1, row 2;
		// a columns value of 0 would divide by zero.
		int spotX = freeIndex % gridLayout.columns;
		int spotY = freeIndex / gridLayout.columns;

		float padding = gridLayout == null ? 0.0f : gridLayout.paddingLeft;
		float vertpadding = gridLayout == null ? 0.0f : gridLayout.paddingTop;
		float spacing = gridLayout == null ? 0.0f : gridLayout.paddingSpacing;
		float startX = contentRect.position.x + padding + (w + spacing) * spotX - spacing;
		// Rows use the item height and paddingTop, but share the same spacing value as columns.
		float startY = contentRect.position.y + vertpadding + (h + spacing) * spotY - spacing;

		return new Vector2() { x = startX, y = startY };
	}

	private static Vector2 FindFreeSpotInList(Gfx2DListCtrlLite ctrlLite, bool alreadyAdded)
	{
		Util.Assert(ctrlLite != null);

		// The horizontal layout is checked before the grid, so if both are present the horizontal
		// one decides.
		Gfx2DLayoutGroupHorizontal itemLayoutHorizontal = ctrlLite.GetComponent<Gfx2DLayoutGroupHorizontal>();
		if (itemLayoutHorizontal != null)
			return FindFreeSpotInList(ctrlLite.itemList, ctrlLite.GetComponent<Gfx2DRect>(), itemLayoutHorizontal, alreadyAdded);

		Gfx2DLayoutGroupGrid itemLayoutGrid = ctrlLite.GetComponent<Gfx2DLayoutGroupGrid>();
		if (itemLayoutGrid != null)
			return FindFreeSpotInList(ctrlLite.itemList, ctrlLite.GetComponent<Gfx2DRect>(), itemLayoutGrid, alreadyAdded);

		Util.Assert(false);      // should not get here

		return Vector2.zero;
	}

	private static Vector2 FindFreeSpotInList(Gfx2DListCtrl ctrl, bool alreadyAdded)
	{
		Util.Assert(ctrl != null);
		Util.Assert(ctrl.contentRect != null);

		// The layout group is read from contentRect, while the control's own Gfx2DRect is passed
		// as the origin for the position.
		Gfx2DLayoutGroupHorizontal itemLayoutHorizontal = ctrl.contentRect.GetComponent<Gfx2DLayoutGroupHorizontal>();
		if (itemLayoutHorizontal != null)
			return FindFreeSpotInList(ctrl.itemList, ctrl.GetComponent<Gfx2DRect>(), itemLayoutHorizontal, alreadyAdded);

		Gfx2DLayoutGroupGrid itemLayoutGrid = ctrl.contentRect.GetComponent<Gfx2DLayoutGroupGrid>();
		if (itemLayoutGrid != null)
			return FindFreeSpotInList(ctrl.itemList, ctrl.GetComponent<Gfx2DRect>(), itemLayoutGrid, alreadyAdded);

		Util.Assert(false);      // should not get here

		return Vector2.zero;
	}

	public static Vector2 FindFreeSpotInList(Gfx2DRect listContent, bool alreadyAdded = false)
	{
		Util.Assert(listContent != null);

		Gfx2DListCtrlLite ctrlLite = listContent.GetComponent<Gfx2DListCtrlLite>();
		if (ctrlLite != null)
			return FindFreeSpotInList(ctrlLite, alreadyAdded);

		Gfx2DListCtrl ctrl = listContent.GetComponent<Gfx2DListCtrl>();
		if (ctrl != null)
			return FindFreeSpotInList(ctrl, alreadyAdded);

		return listContent.position;
	}
}
