using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A button with a label, set up in one call by the popups.
/// </summary>
public class ButtonWithText : Gfx2DWindowButton
{
	public Gfx2DMesh_Text text;

	/// <summary>
	/// Null sprites keep the button's own; onPressed runs on a tap.
	/// </summary>
	public void Init(string buttonText, Sprite idleSprite, Sprite pressedSprite, UnityEvent onPressed)
	{
		this.text.SetText(buttonText);
		if (idleSprite != null)
		{
			this.buttonStates.normal.sprite = idleSprite;
		}
		if (pressedSprite != null)
		{
			this.buttonStates.pressed.sprite = pressedSprite;
		}
		this.onClick = (onPressed == null) ? new UnityEvent() : onPressed;
		this.SetInteractive(true);
	}
}
