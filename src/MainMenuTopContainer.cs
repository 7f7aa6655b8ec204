using System.Collections.Generic;
using MelmeVio;
using MelmeVio.User;

/// <summary>
/// The bar with the player's coins, diamonds, energy and level, and the starter pack's icon while
/// the pack is on offer. DoUpdateInterface refreshes every bar showing.
/// </summary>
[UnityEngine.RequireComponent(typeof(Gfx2DRect))]
public class MainMenuTopContainer : Gfx2DComponent
{
	public Gfx2DMesh_Text coinsText;

	public Gfx2DMesh_Text diamondsText;

	public Gfx2DMesh_Text energyText;

	public Gfx2DMesh_Text levelText;

	public UnityEngine.GameObject starterPackIcon;

	private static List<MainMenuTopContainer> ms_shown = new List<MainMenuTopContainer>();

	private void OnEnable()
	{
		ms_shown.Add(this);
	}

	private void OnDisable()
	{
		ms_shown.Remove(this);
	}

	/// <summary>
	/// The energy comes back with time, so the bar follows it while it shows; the text is rebuilt
	/// only when the value changes.
	/// </summary>
	private void Update()
	{
		string energy = UserEnergyManager.Instance.GetEnergy.ToString();
		if (energy != this.energyText.text)
		{
			this.energyText.SetText(energy);
		}
	}

	public static void DoUpdateInterface()
	{
		foreach (MainMenuTopContainer container in ms_shown.ToArray())
		{
			container.UpdateInterface();
		}
	}

	public void UpdateInterface()
	{
		Inventory inventory = User.Instance.GetInventory;
		this.coinsText.SetText(inventory.currency_inventory.CurrencyCoinsAmount.ToString());
		this.diamondsText.SetText(inventory.currency_inventory.CurrencyDiamondsAmount.ToString());
		this.energyText.SetText(UserEnergyManager.Instance.GetEnergy.ToString());
		this.levelText.SetText(User.Instance.Level.ToString());
		this.starterPackIcon.SetActive(User.Instance.GetStarterPackManager().Offer != null);
		base.Rect2D.RefreshLayout();
	}

	/// <summary>
	/// The starter pack icon's press.
	/// </summary>
	public void OnStarterPackPressed()
	{
		User.Instance.GetStarterPackManager().OpenWindow();
	}
}
