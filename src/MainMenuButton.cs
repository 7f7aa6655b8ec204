using System.Collections.Generic;
using MelmeVio.User;
using UnityEngine;

/// <summary>
/// A main menu button: it opens windowId, is marked while its menu shows, and the cards button
/// carries a badge while a card is new or ready to upgrade.
/// </summary>
public class MainMenuButton : MonoBehaviour
{
	public MainMenuItemType mainMenubuttonType;

	public string windowId;

	public GameObject currentMark;

	public GameObject badge;

	/// <summary>
	/// Menu tutorial steps that send the player to this button.
	/// </summary>
	public List<TutorialMenuStep> menuTutorialSteps = new List<TutorialMenuStep>();

	public void SetCurrent(bool bCurrent)
	{
		if (this.currentMark != null)
		{
			this.currentMark.SetActive(bCurrent);
		}
	}

	public void CheckBadges()
	{
		if (this.badge == null)
		{
			return;
		}
		bool show = false;
		if (this.mainMenubuttonType == MainMenuItemType.MenuCards)
		{
			foreach (CardAsset card in User.Instance.GetInventory.card_inventory.GetCardAssetList())
			{
				if (CardsCollectionCommonPage.IsCardNew(card) || CardUpgradeBar.IsUpgradeReady(card))
				{
					show = true;
					break;
				}
			}
		}
		this.badge.SetActive(show);
	}

	/// <summary>
	/// The button's press: opens its menu, unless that menu already shows or the button is
	/// locked. A menu tutorial step that sends the player here is done; its next
	/// step shows in the menu.
	/// </summary>
	public void OnPressed()
	{
		UnlockComponent unlock = base.GetComponent<UnlockComponent>();
		if ((unlock != null && unlock.IsLocked) || WindowManager.Instance.IsWindowIdFirst(this.windowId))
		{
			return;
		}
		TutorialMenuStep step = TutorialManager.Instance.CurrentMenuTutorialStep;
		if (this.menuTutorialSteps.Contains(step))
		{
			TutorialManager.Instance.ValidateStep(step);
		}
		// A main menu takes the place of the windows open; a window of its own (options, profile)
		// opens over the menu, so leaving it goes back there.
		if (WindowManager.Instance.windows.Find(w => w.id == this.windowId).content is MainFrameTemplateWndContent)
		{
			WindowManager.Instance.CloseAllWindows();
		}
		WindowManager.Instance.OpenWindow(this.windowId, true, null);
	}
}
