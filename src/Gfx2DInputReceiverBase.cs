using UnityEngine;


// -
// Base abstract input receiver class
// - Input receiver are bounded by a RECT and are registered in the canvas
//   input system for automated input events.
// Usage: as a base class.
// -
[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DInputReceiverBase : Gfx2DComponent
{
	/// <summary>
	/// Taken from world z. Lower values are dispatched first.
	/// </summary>
	public float zOrder
	{
		get
		{
			return Rect2D._transform.position.z;
		}
	}

	void OnEnable()
	{
		Gfx2DInputManager.RegisterInputReceiver(this);
	}

	void OnDisable()
	{
		Gfx2DInputManager.UnregisterInputReceiver(this);
	}

	/// <summary>
	/// The default false stops dispatch at this receiver. Overrides return true to let receivers
	/// behind it also get the event.
	/// </summary>
	public virtual bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		return false;
	}

	public virtual bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return false;
	}

	public bool IsPointInRect(Vector2 point)
	{
		Gfx2DRect rect2D = Rect2D;
		return rect2D.IsCanvasPointInRect(point);
	}

	public virtual bool IsDragValid()
	{
		return false;
	}


}
