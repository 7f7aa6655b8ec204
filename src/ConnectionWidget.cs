using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ConnectionWidget : Gfx2DComponent {

	public TextsTooltipsAsset	tooltipAsset;

	public Gfx2DRect			loadingIconHolder;
	public GameObject			loadingIconPrefab;

	public NotificationWidget	notificationWidget;

	public UnityEvent			onTextAnimFinished;

	private GameObject	loadingIconObj		= null;

	private List<int>	showedTextsIdx		= new List<int>();

	/// <summary>
	/// Shows the widget.
	/// </summary>
	/// <param name="bValue">If set to <c>true</c> b value.</param>
	public void Show(bool bValue)
	{
		gameObject.SetActive(bValue);

		if(bValue)
		{
			ShowLoadingIcon();
			ShowTextTooltip();
		}

		if (bValue)
		{
			// Layout is refreshed after the loading icon is parented, so the icon is included.
			Rect2D.RefreshLayout();
		}
	}

	/// <summary>
	/// Shows the loading icon.
	/// </summary>
	public void ShowLoadingIcon()
	{
		// Instantiate Loading Icon
		if(loadingIconObj == null)
		{
			// The icon is created once and kept. Hiding the widget doesn't destroy it, and later
			// Show calls reuse it.
			loadingIconObj	= GameObject.Instantiate(loadingIconPrefab);
			loadingIconObj.SetActive(true);
			loadingIconObj.GetComponent<Gfx2DRect>().SetParent(loadingIconHolder);
		}
	}

}
