/*
 * Popup context that adds an image id and a title. Its constructor dims the background and
 * disables the close button and dismiss-by-outside-press.
 */
using UnityEngine;

public class GenericIconPopupContext : GenericPopupContext
{
	public string spriteId;
	public string title;

	public GenericIconPopupContext()
	{
		hasSemiTransparentArea = true;
		hasCloseButton = false;
		dismissOnPressOutside = false;
	}

	public void SetTitle(string _value,bool _isLocalized = false)
	{
		// When _isLocalized is true, _value is a localization key rather than the text to show.
		if(_isLocalized)
		{
			title = LocalizedTextsManager.Instance.GetLocalizedText(_value);
		}
		else
		{
			title = _value;
		}
	}

	public void SetBody(string _value,bool _isLocalized = false)
	{
		if(_isLocalized)
		{
			this.popupText = LocalizedTextsManager.Instance.GetLocalizedText(_value);;
		}
		else
		{
			this.popupText = _value;
		}
	}
}
