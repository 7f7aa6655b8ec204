/*
 * Shows the game's latest log line in that line's color, with black as the first color, but only
 * while the object is active in the hierarchy.
 */
using UnityEngine;

public class VisualLogCurrentActionLineWidget : MonoBehaviour
{
	public Gfx2DMesh_Text lineText;
	
	public void Refresh() {
		if(gameObject.activeInHierarchy == true) {
			string lineContent = CardGameLogic.Instance.GetLastLogLineText();
			Color col = CardGameLogic.Instance.GetLastLogLineColor();
			lineText.SetColors(Color.black, col, col);
			lineText.SetText(lineContent);
		}
	}
}
