using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The profile's tab pages, one shown at a time; a page is told each time it is shown, and the
/// current one each time the profile shows.
/// </summary>
public class MenuProfileTabPageList : MonoBehaviour
{
	public List<MenuProfileTabPage> pages = new List<MenuProfileTabPage>();

	public int currentPage;

	private void OnEnable()
	{
		this.ShowPage(this.currentPage);
	}

	public void ShowPage(int pageIdx)
	{
		this.currentPage = pageIdx;
		for (int i = 0; i < this.pages.Count; i++)
		{
			this.pages[i].gameObject.SetActive(i == pageIdx);
		}
		this.pages[pageIdx].OnShownToUser();
	}
}
