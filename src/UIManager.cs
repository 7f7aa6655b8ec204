using UnityEngine;

/// <summary>
/// The main scene's UI roots: the canvas, the UI camera and the connecting feedback.
/// </summary>
public class UIManager : MonoBehaviour
{
	public Gfx2DCanvas canvas;

	public UICamera uiCamera;

	public ConnectionWidget connectionWidget;

	private static UIManager ms_instance;

	public static UIManager Instance
	{
		get
		{
			return ms_instance;
		}
	}

	private void Awake()
	{
		ms_instance = this;
	}

	private void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	/// <summary>
	/// True while the connecting widget shows, i.e. a request the player waits for is pending.
	/// </summary>
	public bool IsConnectingFeedbackOnScreen()
	{
		return this.connectionWidget != null && this.connectionWidget.gameObject.activeSelf;
	}
}
