using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class GenericPopupButton
{
	public string buttonText = string.Empty;
    public Sprite idleSprite;
    public Sprite pressedSprite;
    public UnityEvent onButtonPressed;

	public GenericPopupButton()
	{
	}

	/// <summary>
	/// Inits generic popup button with text and calls _onBtnClicked (not localized, already localized outside)
	/// </summary>
	public GenericPopupButton(string _text, UnityEngine.Events.UnityAction _onBtnClicked)
	{
		buttonText = _text;
		onButtonPressed = new UnityEvent();
		onButtonPressed.AddListener(_onBtnClicked);
	}

	/// <summary>
	/// Inits generic popup button with text and calls _onBtnClicked (not localized, already localized outside)
	/// </summary>
	public GenericPopupButton(string _text, UnityEvent _onBtnClicked)
	{
		buttonText = _text;
		idleSprite = null;
		pressedSprite = null;
		onButtonPressed = _onBtnClicked;
	}

	/// <summary>
	/// Creates generic popup button with just the text and no callback, just to show it in the popup
	/// </summary>
	/// <param name="_text">Button text</param>
	public GenericPopupButton(string _text)
	{
		buttonText = _text;
		idleSprite = null;
		pressedSprite = null;
		onButtonPressed = null;
	}

	/// <summary>
	/// Creates generic popup button with the sprites for all states in case the default ones are not valid. Should be used only in exceptions            
	/// </summary>
	/// <param name="_text">Button text</param>
	public GenericPopupButton(string _text, Sprite _idleSprite, Sprite _pressedSprite, UnityEvent _onBtnClicked)
	{
		buttonText = _text;
		idleSprite = _idleSprite;
		pressedSprite = _pressedSprite;
		onButtonPressed = _onBtnClicked;
	}
}

/// <summary>
/// Context to show generic popup just with layout type and buttons data, no callbacks
/// </summary>
public class GenericPopupContext : Gfx2DWindowContext
{
	public string popupText = string.Empty;
    public bool hasCloseButton;
	/// <summary>
	/// Only takes effect with the NO_BUTTONS layout.
	/// </summary>
	public bool dismissOnPressOutside;
	/// <summary>
	/// Defaults to showing the background, both for the parameterless constructor and for Inspector
	/// definitions.
	/// </summary>
	public bool hasSemiTransparentArea = true;

    public GenericPopupLayoutEnum layoutType;

    public List<GenericPopupButton> buttonsList = new List<GenericPopupButton>();

	public GenericPopupContext()
	{
	}

	/// <summary>
	/// Inits generic popup context and corresponding data
	/// </summary>
	public GenericPopupContext(GenericPopupLayoutEnum _layoutType, string _text, List<GenericPopupButton> _list, bool _hasSemiTransparentArea)
	{
		layoutType = _layoutType;
		popupText = _text;
		// The caller's list itself is stored, not a copy, so later changes to it show up here.
		buttonsList = _list;
		hasSemiTransparentArea = _hasSemiTransparentArea;
	}
}
