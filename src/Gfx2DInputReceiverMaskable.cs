using UnityEngine;
using UnityEngine.Events;

// -
// Receiver class that allows for masking of inputs based on mask rectangle
// requires Gfx2DRect mask to prevent input where the rect is not visible.
// -
public class Gfx2DInputReceiverMaskable : Gfx2DInputReceiverGeneric
{
	
	
	[Tooltip("Reference to the rect masking this item")]
	public Gfx2DRect maskRef;

	public void Start()
	{
		Gfx2DInputManager.RegisterInputReceiver(this);
	}

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		// maskRef must be assigned. A point outside the mask returns false, which also blocks
		// receivers behind this one.
		if(maskRef.IsCanvasPointInRect(canvasPosition))
			return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
		return false;
	}
}
