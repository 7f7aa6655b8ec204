using System.Collections.Generic;

/// <summary>
/// The agenda's tabs, with the one of the window showing marked.
/// </summary>
[UnityEngine.RequireComponent(typeof(Gfx2DRect))]
public class MyAgendaTabsContainer : Gfx2DComponent
{
	public List<MyAgentaTab> tabs = new List<MyAgentaTab>();

	public void Setup(MyAgentaTab.TabType currentTab)
	{
		foreach (MyAgentaTab tab in this.tabs)
		{
			tab.SetSelected(tab.tabType == currentTab);
		}
	}
}
