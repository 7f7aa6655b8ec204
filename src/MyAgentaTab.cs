using UnityEngine;

/// <summary>
/// A tab of the agenda (daily login, quests): pressing it opens its window; the current one is
/// marked.
/// </summary>
public class MyAgentaTab : MonoBehaviour
{
	public enum TabType
	{
		DAILY_LOGIN,
		QUESTS
	}

	public MyAgentaTab.TabType tabType;

	public string windowId;

	public GameObject selectedMark;

	public void SetSelected(bool bSelected)
	{
		this.selectedMark.SetActive(bSelected);
	}

	public void OnPressed()
	{
		if (WindowManager.Instance.GetCurrentWindowId() == this.windowId)
		{
			return;
		}
		WindowManager.Instance.CloseWindow();
		// The daily login tab opens its window in agenda (browse) mode.
		WindowManager.Instance.OpenWindow(this.windowId, false, (this.tabType == MyAgentaTab.TabType.DAILY_LOGIN) ? new MenuDailyLoginWndContext { hasAgenda = true } : null);
	}
}
