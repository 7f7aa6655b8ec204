using UnityEngine;

/// <summary>
/// Sits over the table while a tutorial stage is shown: input on the stage's targets and their
/// drop destinations goes through to them, any other input stops here. A release on it counts as
/// the tap that closes a tap-to-continue stage.
/// </summary>
public class TutorialInputReceiver : Gfx2DInputReceiverBase
{
	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return inputType != Gfx2DInputTypeEnum.none;
	}

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		TutorialWidget tutorialWidget = GetComponentInParent<TutorialWidget>();
		if (inputType == Gfx2DInputTypeEnum.up)
		{
			tutorialWidget.Hide();
		}

		return tutorialWidget.targets.Exists(r => r.GetRect().Contains(canvasPosition))
			|| tutorialWidget.targetsDest.Exists(r => r.GetRect().Contains(canvasPosition));
	}
}
