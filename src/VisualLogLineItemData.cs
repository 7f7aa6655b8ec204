/*
 * Text and color of one log line, the data shown by VisualLogLineItem.
 */
using UnityEngine;

public class VisualLogLineItemData : Gfx2DListItemData
{
	public string textData;
	public Color color;
	
	public VisualLogLineItemData(string textData_, Color color_) {
		textData = textData_;
		color = color_;
	}
}
