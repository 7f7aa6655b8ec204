using MelmeVio.User;

/// <summary>
/// Asks the player's name through the keyboard and keeps it. Launched at the start of the game it
/// then leads into the tutorial; launched to change the name it only closes.
/// </summary>
public class EnterNameWndContent : MenuWindowContent
{
	public enum LaunchType
	{
		StartGame,
		ChangeName
	}

	public FakeInputField nameField;

	public override void OnOpen()
	{
		base.OnOpen();
		this.nameField.gameObject.SetActive(true);
		this.nameField.ShowKeyboard(User.Instance.Name, this.OnNameEntered);
	}

	/// <summary>
	/// An empty name opens the keyboard again.
	/// </summary>
	private void OnNameEntered(string name)
	{
		string trimmed = (name == null) ? string.Empty : name.Trim();
		if (trimmed.Length == 0)
		{
			this.nameField.ShowKeyboard(string.Empty, this.OnNameEntered);
			return;
		}
		User.Instance.Name = trimmed;
		EnterNameWndContext context = base.GetContext<EnterNameWndContext>();
		WindowManager.Instance.CloseWindow();
		if (context != null && context.launchType == LaunchType.StartGame)
		{
			UICamera.Instance.EnterTutorialFlow();
		}
		else
		{
			LocalSettings.UserNameChanged = true;
		}
	}
}
