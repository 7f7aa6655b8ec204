/*
 * List row that draws one log line's text in that line's color, asserting that its data is
 * VisualLogLineItemData.
 */
using UnityEngine;

public class VisualLogLineItem : Gfx2DListItem
{
	public Gfx2DMesh_Text text;
	
	public override void SetItem(Gfx2DListItemData itemData) {
		base.SetItem(itemData);
		
		VisualLogLineItemData logItemData = data as VisualLogLineItemData;
		Util.Assert(logItemData != null);
		
		text.SetColors(Color.black, logItemData.color, logItemData.color);
		text.SetText(logItemData.textData);
	}
}
