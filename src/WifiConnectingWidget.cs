using UnityEngine;
using MelmeVio.Data;

/// <summary>
/// Widget to show a wifi connecting icon in one of the pads defined in Global Pad Collector (use All pads for example in menus to show in all possible pads)
/// </summary>
public class WifiConnectingWidget : Gfx2DComponent
{
	[Header("Pad Collector")]
	public PadCollectorComponent padCollector;

	[Header("Widget Specific")]
	public Gfx2DRect wifiConnectingPrefab;
	public Gfx2DRect wifiConnectingHolder;
	private Gfx2DRect wifiConnectingObj;
	
	/// <summary>
	/// Safe to call repeatedly: the prefab is instantiated only on the first call, and later calls
	/// only reapply pads and refresh layout.
	/// </summary>
	public void Show()
	{
		// The pad collector is optional.
		if (padCollector != null)
		{
			padCollector.Apply();
		}

		if (wifiConnectingObj == null)
		{
			wifiConnectingObj = Instantiate<Gfx2DRect>(wifiConnectingPrefab, wifiConnectingHolder.transform);
			wifiConnectingObj.gameObject.SetActive(true);
		}
		
		Rect2D.RefreshLayout(false);
	}
}
