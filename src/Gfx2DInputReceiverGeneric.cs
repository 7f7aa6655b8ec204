/*
 * Forwards down, up, click, long-press and drag events to UnityEvents set in the inspector, then
 * returns the inherited result, false, so dispatch stops at this receiver. beginDrag and endDrag
 * invoke nothing, but their flags still let this receiver take those events and stop them.
 */
using UnityEngine;
using UnityEngine.Events;

// -
// Min receiver class, receives the above indicated input events.
// -
public class Gfx2DInputReceiverGeneric : Gfx2DInputReceiver
{
	// event receivers
	public UnityEvent onPointerDown;
	public UnityEvent onPointerUp;
	public UnityEvent onPointerClick;
	public UnityEvent onLongPress;
	public UnityEvent onDrag;


	public void Start()
	{
		// Registering again after OnEnable adds no second entry, because duplicates are rejected.
		Gfx2DInputManager.RegisterInputReceiver(this);
	}

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		switch(inputType)
		{
			case Gfx2DInputTypeEnum.down:
				onPointerDown.Invoke();
				break;
			case Gfx2DInputTypeEnum.up:
				onPointerUp.Invoke();
				break;
			case Gfx2DInputTypeEnum.click:
				onPointerClick.Invoke();
				break;
			case Gfx2DInputTypeEnum.longPress:
				onLongPress.Invoke();
				break;
			case Gfx2DInputTypeEnum.drag:
				onDrag.Invoke();
				break;
			default:
				break; 	// pass
		}

		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}
}
