using UnityEngine;

namespace MelmeVio.UI
{
	/// <summary>
	/// Marks a card stat that an upgrade changed: its text takes upgradedColor and the highlight
	/// shows.
	/// </summary>
	public class CardStatUpgradedView : MonoBehaviour
	{
		public Color upgradedColor = Color.green;

		public GameObject highlight;

		public void Apply()
		{
			Gfx2DMesh_Text text = base.GetComponent<Gfx2DMesh_Text>();
			if (text != null)
			{
				text.SetColor(this.upgradedColor);
			}
			if (this.highlight != null)
			{
				this.highlight.SetActive(true);
			}
		}
	}
}
