/*
 * Keeps a window button's interactivity in step with a boolean. Setting Value stores the flag,
 * reapplies it through Refresh and toggles the end-turn highlight. Until SetWidget attaches a
 * button, both Refresh and the highlight skip it.
 */
using UnityEngine;

public class ButtonEnableEntity : Entity
{
	private static Color colorDisabled = new Color(0.4f, 0.4f, 0.4f, 1.0f);
	private static Color colorPressed = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	private static Color colorNormal = Color.white;

	private Gfx2DWindowButton button;
	private bool enabled;

	public ButtonEnableEntity(SideLogic sideLogic)
		: base(sideLogic)
	{
		button = null;
		enabled = false;
	}

	public void SetWidget(Gfx2DWindowButton button_)
	{
		button = button_;

		Refresh();
	}

	/// <summary>
	/// During a blocking tutorial battle where the side can still play, only the normal color is
	/// grayed; interactivity still follows the enabled flag.
	/// </summary>
	private void FakeButtonDisabledForTutorial()
	{
		if (CardGameLogic.Instance.GameType == CardGameType.TUTORIAL && TutorialManager.Instance.TutorialBattle != null &&
			TutorialManager.Instance.TutorialBattle.blockButtonUntilEndTurn &&
			sideLogic.CanPlayAnything())
		{
			button.buttonStates.normal.color = colorDisabled;
		}
		else
		{
			button.buttonStates.normal.color = colorNormal;
		}
	}

	public override void Refresh()
	{
		base.Refresh();

		if (HasWidget())
		{
			FakeButtonDisabledForTutorial();
			button.SetInteractive(enabled, true);
		}
	}

	public bool Value
	{
		get { return enabled; }
		set
		{
			enabled = value;
			Refresh();

			if (HasWidget()) CardGameLogic.Instance.widget.ShowEndTurnButtonHighlight(enabled && !sideLogic.IsBot() && !sideLogic.CanPlayAnything());
		}
	}

	public override bool HasWidget()
	{
		return button != null;
	}

}
