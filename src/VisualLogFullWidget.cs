/*
 * Rebuilds a list that holds every log line of the game in order, each row with its own text and
 * color. It then lowers the vertical offset by float.MaxValue before updating the list layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisualLogFullWidget : MonoBehaviour
{
	public Gfx2DListCtrl list;

	public void Populate() {
		// Deactivate the template
		list.templateItem.gameObject.SetActive(false);

		list.Clear();
		List<CardGameLogic.LogLine> lines = CardGameLogic.Instance.logLines;

		// Calculate visible items
		int visibleItemsAtOnce = (int)(list.gameObject.GetComponent<Gfx2DRect>().height / list.templateItem.GetComponent<Gfx2DRect>().height);

		for(int i=0; i < lines.Count; ++i) {
			list.AddItem(new VisualLogLineItemData(lines[i].text, lines[i].color), false);
		}

		GetComponent<Gfx2DRect>().RefreshLayout();

		list.verticalOffset -= float.MaxValue;
		list.OnUpdateLayout(false);
	}

	public void Refresh() {
		if(gameObject.activeInHierarchy == true) {
			// Refresh rebuilds the list only while the object is active in the hierarchy.
			Populate();
		}
	}
}
