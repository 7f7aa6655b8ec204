using UnityEngine;

/// <summary>
/// A text field filled from the on-screen keyboard: ShowKeyboard opens it with a starting text, and
/// the keyboard hands the typed text to OnKeyboardDone, which shows it and reports it.
/// </summary>
public class FakeInputField : MonoBehaviour
{
	public Gfx2DMesh_Text textField;

	public string text = string.Empty;

	public bool isKeyboardOpen;

	private OnEndInputField m_onEnd;

	public void ShowKeyboard(string initialText, OnEndInputField onEnd)
	{
		this.m_onEnd = onEnd;
		this.isKeyboardOpen = true;
		this.SetText(initialText);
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
