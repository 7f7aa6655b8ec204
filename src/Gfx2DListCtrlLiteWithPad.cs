/*
 * After each base AddItem, moves padLeft to the first sibling slot and padRight to the last.
 */
using UnityEngine;

public class Gfx2DListCtrlLiteWithPad : Gfx2DListCtrlLite
{
	public GameObject padLeft;
	public GameObject padRight;

	override public void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout)
	{
		base.AddItem(itemData, bRefreshLayout);

		padLeft.transform.SetAsFirstSibling();
		padRight.transform.SetAsLastSibling();
	}
}
