using UnityEngine.Events;

/// <summary>
/// A main menu screen in the common frame: the bottom bar of menu buttons and the side bar with
/// the player's currencies and energy. onUpdateInterface runs after the player's holdings change.
/// </summary>
public class MainFrameTemplateWndContent : MenuWindowContent
{
	public MainMenuBottomContainer m_bottomContainer;

	public MainMenuTopContainer m_sideContainer;

	public UnityEvent onUpdateInterface = new UnityEvent();

	/// <summary>
	/// Marks menuType as the current menu in the bottom bar and refreshes the side bar.
	/// </summary>
	public void Setup(MainMenuItemType menuType)
	{
		if (this.m_bottomContainer != null)
		{
			this.m_bottomContainer.SetCurrentMenu(menuType);
		}
		if (this.m_sideContainer != null)
		{
			this.m_sideContainer.UpdateInterface();
		}
		base.Rect2D.RefreshLayout();
	}

	public override void OnOpen()
	{
		base.OnOpen();
		if (this.m_sideContainer != null)
		{
			this.onUpdateInterface.AddListener(this.m_sideContainer.UpdateInterface);
		}
	}

	public override void OnClose()
	{
		this.onUpdateInterface.RemoveAllListeners();
		base.OnClose();
	}
}
