using UnityEngine;

/// <summary>
/// One class bookmark: a selectable button with badges for new and upgrade-ready cards.
/// </summary>
public class ClassBookmarkItem : CardsFilterItemBase
{
	public ClassBookmarkType type;

	public GameObject newCardsBadge;

	public GameObject upgradeReadyBadge;

	public void SetBadges(bool hasNewCards, bool hasUpgradeReady)
	{
		this.newCardsBadge.SetActive(hasNewCards);
		this.upgradeReadyBadge.SetActive(hasUpgradeReady);
	}
}
