using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bottom bar of main menu buttons.
/// </summary>
public class MainMenuBottomContainer : MonoBehaviour
{
	public List<MainMenuButton> buttons = new List<MainMenuButton>();

	public MainMenuButton GetBottomMenuButton(MainMenuItemType menuType)
	{
		return this.buttons.Find((MainMenuButton b) => b.mainMenubuttonType == menuType);
	}

	public void SetCurrentMenu(MainMenuItemType menuType)
	{
		foreach (MainMenuButton button in this.buttons)
		{
			button.SetCurrent(button.mainMenubuttonType == menuType);
			button.CheckBadges();
			// A button's lock follows the player's progress each time the bar is set up.
			UnlockComponent unlock = button.GetComponent<UnlockComponent>();
			if (unlock != null)
			{
				unlock.Init();
			}
		}
	}

	/// <summary>
	/// Starts the first menu tutorial not yet done that leads away from currentMenu through one of
	/// these buttons, unless the button is locked; true when one started.
	/// </summary>
	public bool CheckMenuTutorial(MainMenuItemType currentMenu)
	{
		if (!TutorialManager.canActivateTutorial || TutorialManager.Instance.IsMenuTutorialActive())
		{
			return false;
		}
		foreach (MainMenuButton button in this.buttons)
		{
			UnlockComponent unlock = button.GetComponent<UnlockComponent>();
			if (button.mainMenubuttonType == currentMenu || (unlock != null && unlock.IsLocked))
			{
				continue;
			}
			foreach (TutorialMenuStep step in button.menuTutorialSteps)
			{
				// The upgrade tutorial needs a card ready for an upgrade.
				if (!TutorialManager.Instance.IsStepValidated(step) && (step != TutorialMenuStep.UPGARDE_TUT_GO_TO_CARDS || MelmeVio.User.User.Instance.GetInventory.card_inventory.GetCardAssetList().Exists(CardUpgradeBar.IsUpgradeReady)))
				{
					TutorialManager.Instance.StartFirstStage(step);
					return true;
				}
			}
		}
		return false;
	}
}
