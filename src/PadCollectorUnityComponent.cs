using UnityEngine;

/// <summary>
/// PadCollectorComponent for screens built with Unity's UI.
/// </summary>
public class PadCollectorUnityComponent : MonoBehaviour
{
	public GameObject[] leftRightPads = new GameObject[0];

	public GameObject[] bottomPads = new GameObject[0];

	public void Apply()
	{
		PadCollectorComponent.ShowPads(this.leftRightPads, SystemSettings.Instance.HasLeftRightPad());
		PadCollectorComponent.ShowPads(this.bottomPads, SystemSettings.Instance.HasBottomPad());
	}
}
