using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;

/// <summary>
/// How far a card is from its next upgrade: copies held against copies needed, as a count and a
/// bar, and a mark once enough are held.
/// </summary>
public class CardUpgradeBar : MonoBehaviour
{
	public Gfx2DMesh_Text copiesText;

	public XpBar progressBar;

	public GameObject upgradeReadyMark;

	public void Setup(CardAsset card)
	{
		int held = User.Instance.GetInventory.GetCardCntForUpgrade(card);
		int needed = CardUpgradeBar.CopiesNeeded(card);
		this.copiesText.SetText(held + "/" + needed);
		this.progressBar.currentXp = (needed > 0) ? (held / (float)needed) : 1f;
		this.upgradeReadyMark.SetActive(held >= needed);
	}

	/// <summary>
	/// Copies the card's next upgrade takes; 0 when no cost is defined for it.
	/// </summary>
	public static int CopiesNeeded(CardAsset card)
	{
		CardUpgradeDefaultCost cost = StaticDataManager.Instance.GetCardsUpgradeDefaultCostTableData.GetCostForCardUpgrade(card);
		return (cost == null) ? 0 : cost.cardAmount;
	}

	/// <summary>
	/// The card is held, has a next level and enough copies for it.
	/// </summary>
	public static bool IsUpgradeReady(CardAsset card)
	{
		Inventory inventory = User.Instance.GetInventory;
		return inventory.HasUpgradeDetailsForCard(card) && inventory.GetCardCntForUpgrade(card) >= CardUpgradeBar.CopiesNeeded(card);
	}
}
