/*
 * Turns pointer input into button behaviour: down shows the pressed state and calls OnPressed, up
 * puts back the normal state and calls OnReleased, and click invokes onClick. While interactive is
 * false, input changes neither the icon nor the events. ShowState is the only path to the icon, so
 * SetInteractive and the input handling show states the same way.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A button on a rect: the icon shows the normal, pressed or disabled state, and a tap runs
/// onClick while the button is interactive.
/// </summary>
public class Gfx2DWindowButton : Gfx2DInputReceiverBase
{
	[Serializable]
	public class ButtonState
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	[Serializable]
	public class ButtonStates
	{
		public Gfx2DWindowButton.ButtonState normal = new Gfx2DWindowButton.ButtonState();
		public Gfx2DWindowButton.ButtonState pressed = new Gfx2DWindowButton.ButtonState();
		public Gfx2DWindowButton.ButtonState disabled = new Gfx2DWindowButton.ButtonState();
	}

	public Gfx2DWindowButton.ButtonStates buttonStates = new Gfx2DWindowButton.ButtonStates();

	public Gfx2DMesh_Sprite icon;

	public UnityEvent onClick = new UnityEvent();

	public bool interactive = true;

	/// <summary>
	/// bUpdateVisual false changes only whether taps are taken, not the icon.
	/// </summary>
	public void SetInteractive(bool bInteractive, bool bUpdateVisual = true)
	{
		this.interactive = bInteractive;
		if (bUpdateVisual)
		{
			this.ShowState(bInteractive ? this.buttonStates.normal : this.buttonStates.disabled);
		}
	}

	protected void ShowState(Gfx2DWindowButton.ButtonState state)
	{
		if (this.icon == null)
		{
			return;
		}
		// A state with no sprite keeps the icon's current sprite and changes only its colour.
		if (state.sprite != null)
		{
			this.icon.SetSprite(state.sprite);
		}
		// SetColor rebuilds the icon mesh, so a state that also sets a sprite rebuilds it twice.
		this.icon.SetColor(state.color);
	}

	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return inputType == Gfx2DInputTypeEnum.down || inputType == Gfx2DInputTypeEnum.up || inputType == Gfx2DInputTypeEnum.click;
	}

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		if (!this.interactive)
		{
			return false;
		}
		switch (inputType)
		{
		case Gfx2DInputTypeEnum.down:
			this.ShowState(this.buttonStates.pressed);
			this.OnPressed();
			break;
		case Gfx2DInputTypeEnum.up:
			this.ShowState(this.buttonStates.normal);
			this.OnReleased();
			break;
		case Gfx2DInputTypeEnum.click:
			this.onClick.Invoke();
			break;
		}
		// Always false, whether or not the input was handled.
		return false;
	}

	protected virtual void OnPressed()
	{
	}

	protected virtual void OnReleased()
	{
	}
}
