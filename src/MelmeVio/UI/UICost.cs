/*
 * Shows a cost's count and, when it has one, its product's very small icon.
 */
using UnityEngine;

namespace MelmeVio.UI
{
	/// <summary>
	/// A price or amount: the count and the icon of its currency.
	/// </summary>
	public class UICost : MonoBehaviour
	{
		public Gfx2DMesh_Text costText;

		public Gfx2DRect iconHolder;

		private GameObject m_icon;

		public void Init(Reward cost)
		{
			this.costText.SetText(cost.count.ToString());
			// The previous icon is destroyed first so repeated Init calls never stack icons; a
			// cost with no ProductAsset shows only its count.
			if (this.m_icon != null)
			{
				Util.Destroy(this.m_icon);
				this.m_icon = null;
			}
			ProductAsset product = cost.obj as ProductAsset;
			if (product != null && product.uiPrefabVerySmall != null)
			{
				this.m_icon = Object.Instantiate<GameObject>(product.uiPrefabVerySmall);
				this.m_icon.SetActive(true);
				this.m_icon.GetComponent<Gfx2DRect>().SetParent(this.iconHolder);
				this.iconHolder.RefreshLayout();
			}
		}
	}
}
