using UnityEngine;

/// <summary>
/// The pads that keep a screen clear of a device's cut-outs: Apply shows the side pads on very
/// wide screens and the bottom pads on devices with round bottom edges, and hides them elsewhere.
/// Callers refresh the layout afterwards.
/// </summary>
[UnityEngine.RequireComponent(typeof(Gfx2DRect))]
public class PadCollectorComponent : Gfx2DComponent
{
	public GameObject[] leftRightPads = new GameObject[0];

	public GameObject[] bottomPads = new GameObject[0];

	public void Apply()
	{
		PadCollectorComponent.ShowPads(this.leftRightPads, SystemSettings.Instance.HasLeftRightPad());
		PadCollectorComponent.ShowPads(this.bottomPads, SystemSettings.Instance.HasBottomPad());
	}

	public static void ShowPads(GameObject[] pads, bool bShow)
	{
		foreach (GameObject pad in pads)
		{
			if (pad != null)
			{
				pad.SetActive(bShow);
			}
		}
	}
}
