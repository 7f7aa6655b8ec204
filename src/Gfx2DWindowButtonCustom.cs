using UnityEngine.Events;

/// <summary>
/// A button that also reports the press and the release, for content that changes with them.
/// </summary>
public class Gfx2DWindowButtonCustom : Gfx2DWindowButton
{
	public UnityEvent onPressed = new UnityEvent();

	public UnityEvent onReleased = new UnityEvent();

	protected override void OnPressed()
	{
		this.onPressed.Invoke();
	}

	protected override void OnReleased()
	{
		this.onReleased.Invoke();
	}
}
