/*
 * Public flags switch each event type on or off per instance, and the manager checks them through
 * RegisteredForEvent before a receiver can be a candidate; unknown types are refused.
 */
using UnityEngine;
using UnityEngine.Events;

// -
// Min receiver class, receives the above indicated input events.
// -
[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DInputReceiver : Gfx2DInputReceiverBase
{
	public bool pointerDown;
	public bool pointerUp;
	public bool pointerClick;
	public bool longPress;
	public bool beginDrag;
	public bool drag;
	public bool endDrag;

	/// <summary>
	/// An unticked flag leaves this receiver out of that type's candidates, so receivers behind it
	/// can get the event, unless it is the captor.
	/// </summary>
	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		switch(inputType)
		{
			case Gfx2DInputTypeEnum.down:
				return pointerDown;
			case Gfx2DInputTypeEnum.up:
				return pointerUp;
			case Gfx2DInputTypeEnum.click:
				return pointerClick;
			case Gfx2DInputTypeEnum.longPress:
				return longPress;
			case Gfx2DInputTypeEnum.beginDrag:
				return beginDrag;
			case Gfx2DInputTypeEnum.drag:
				return drag;
			case Gfx2DInputTypeEnum.endDrag:
				return endDrag;
			default:
				return false;
		}
	}
}
