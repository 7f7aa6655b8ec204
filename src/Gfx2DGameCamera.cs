using UnityEngine;

/// <summary>
/// The camera the 2D UI is drawn with; rects map their corners to the screen through it.
/// </summary>
public class Gfx2DGameCamera : MonoBehaviour
{
	public Camera uiCamera;

	private static Gfx2DGameCamera ms_instance;

	public static Gfx2DGameCamera CameraInstance
	{
		get
		{
			return ms_instance;
		}
	}

	private void Awake()
	{
		ms_instance = this;
		if (this.uiCamera == null)
		{
			this.uiCamera = base.GetComponent<Camera>();
		}
	}

	private void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}
}
