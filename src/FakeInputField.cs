using UnityEngine;

/// <summary>
/// A text field filled from the on-screen keyboard: ShowKeyboard opens it with a starting text, and
/// once the keyboard is done its text goes to OnKeyboardDone, which shows it and reports it.
/// </summary>
public class FakeInputField : MonoBehaviour
{
	public Gfx2DMesh_Text textField;

	public string text = string.Empty;

	public bool isKeyboardOpen;

	private OnEndInputField m_onEnd;

	private TouchScreenKeyboard m_keyboard;

	public void ShowKeyboard(string initialText, OnEndInputField onEnd)
	{
		this.m_onEnd = onEnd;
		this.isKeyboardOpen = true;
		this.SetText(initialText);
		this.m_keyboard = TouchScreenKeyboard.Open(this.text);
	}

	private void Update()
	{
		if (this.m_keyboard != null && this.m_keyboard.status == TouchScreenKeyboard.Status.Done)
		{
			TouchScreenKeyboard keyboard = this.m_keyboard;
			this.m_keyboard = null;
			this.OnKeyboardDone(keyboard.text);
		}
	}

	public void OnKeyboardDone(string typedText)
	{
		this.isKeyboardOpen = false;
		this.SetText(typedText);
		OnEndInputField onEnd = this.m_onEnd;
		this.m_onEnd = null;
		if (onEnd != null)
		{
			onEnd(this.text);
		}
	}

	private void SetText(string newText)
	{
		this.text = (newText == null) ? string.Empty : newText;
		if (this.textField != null)
		{
			this.textField.SetText(this.text);
		}
	}
}
