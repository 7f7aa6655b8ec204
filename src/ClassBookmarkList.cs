using System.Collections.Generic;

/// <summary>
/// The class bookmarks of a card collection. A press on an available bookmark selects it and sets
/// checkClassChange for CardsCollectionCommon to pass the class on to the page.
/// </summary>
[UnityEngine.RequireComponent(typeof(Gfx2DRect))]
public class ClassBookmarkList : Gfx2DComponent
{
	public List<ClassBookmarkItem> bookmarks = new List<ClassBookmarkItem>();

	[UnityEngine.HideInInspector]
	public bool checkClassChange;

	[UnityEngine.HideInInspector]
	public ClassBookmarkType currentFilter = ClassBookmarkType.Invalid;

	private List<ClassBookmarkSetup> m_setups = new List<ClassBookmarkSetup>();

	/// <summary>
	/// Shows one bookmark per setup, in their state, with current selected; the others are hidden.
	/// </summary>
	public void Setup(List<ClassBookmarkSetup> setups, ClassBookmarkType current)
	{
		this.m_setups = new List<ClassBookmarkSetup>(setups);
		foreach (ClassBookmarkItem bookmark in this.bookmarks)
		{
			ClassBookmarkSetup setup = this.m_setups.Find((ClassBookmarkSetup s) => s.type == bookmark.type);
			bookmark.gameObject.SetActive(setup != null);
			if (setup != null)
			{
				ClassBookmarkItem pressed = bookmark;
				bookmark.onClick.RemoveAllListeners();
				bookmark.onClick.AddListener(delegate
				{
					this.OnBookmarkPressed(pressed.type);
				});
				bookmark.SetInteractive(setup.isAvailable);
				bookmark.SetBadges(setup.hasNewCards, setup.hasUpgradeReady);
			}
		}
		this.OnClassChanged(current);
	}

	public void SetupBadgesForType(ClassBookmarkType type, bool hasNewCards, bool hasUpgradeReady)
	{
		ClassBookmarkItem bookmark = this.bookmarks.Find((ClassBookmarkItem b) => b.type == type);
		if (bookmark != null)
		{
			bookmark.SetBadges(hasNewCards, hasUpgradeReady);
		}
	}

	/// <summary>
	/// Selects the bookmark of type without reporting a change.
	/// </summary>
	public void OnClassChanged(ClassBookmarkType type)
	{
		this.currentFilter = type;
		foreach (ClassBookmarkItem bookmark in this.bookmarks)
		{
			if (bookmark.gameObject.activeSelf)
			{
				bookmark.SetSelection(bookmark.type == type);
			}
		}
	}

	public void OnBookmarkPressed(ClassBookmarkType type)
	{
		ClassBookmarkSetup setup = this.m_setups.Find((ClassBookmarkSetup s) => s.type == type);
		if (setup == null || !setup.isAvailable || type == this.currentFilter)
		{
			return;
		}
		this.OnClassChanged(type);
		this.checkClassChange = true;
	}
}
