using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List item of a hero: the hero card itself (which can attack), its ability button, its stats and
/// the name of the player playing it.
/// </summary>
public class CharacterListItem : CardListItem
{
	[System.Serializable]
	public class StatSupport
	{
		public AttType type;
		public Gfx2DRect support;
	}

	public CardAbility cardAbility;
	public List<StatSupport> stats = new List<StatSupport>();
	public Gfx2DMesh_Text activePlayerName;

	public void Refresh()
	{
		RefreshContent();
		RefreshLocked();
	}

	/// <summary>
	/// Enables the hero's ability button; the hero's own attack is not affected.
	/// </summary>
	public override void SetEnableAbility(bool bValue)
	{
		if (cardAbility != null)
			cardAbility.gameObject.SetActive(bValue);
	}

	public void SetEnableStat(AttType attStat, bool bValue = true)
	{
		stats.FindAll(s => s.type == attStat).ForEach(s => s.support.gameObject.SetActive(bValue));
	}

	public void SetActivePlayerName(bool bValue, string name)
	{
		if (activePlayerName == null)
			return;
		activePlayerName.gameObject.SetActive(bValue);
		if (bValue)
			activePlayerName.SetText(name);
	}

	/// <summary>
	/// The rect of the given stat, null when the hero shows no such stat.
	/// </summary>
	public Gfx2DRect GetStatRect(AttType attStat)
	{
		StatSupport stat = stats.Find(s => s.type == attStat);
		return stat == null ? null : stat.support;
	}
}
