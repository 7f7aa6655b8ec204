/*
 * Fills a popup window from a GenericPopupContext when it opens: the background, the close button,
 * the text and, depending on the layout type, one, two or no buttons. A button without its own
 * event invokes dismissPopupEvent instead. A popup without buttons can hand that event to its
 * input receiver, so that a tap dismisses it. The layout is refreshed before the context is
 * applied.
 */
using UnityEngine.Events;
using MelmeVio.Data;
using MelmeVio.UI;

/// <summary>
/// Shows a generic popup: one button, two buttons or no buttons at all 
/// </summary>
public class GenericPopup : MenuWindowContent
{
	public ButtonWithText btnLeft;
	public ButtonWithText btnRight;
	public Gfx2DMesh_Text popupText;
	public UnityEngine.GameObject buttonsArea;
	public UnityEngine.GameObject closeBtn;
	public UnityEvent dismissPopupEvent;

	/// <summary>
	/// The renderer is looked up on every access; the context uses it to switch the
	/// semi-transparent background on or off.
	/// </summary>
	private UnityEngine.MeshRenderer semiTransparentBkg
	{
		get
		{
			return GetComponent<UnityEngine.MeshRenderer>();
		}
	}

	private void SetButtonData(ButtonWithText btn, GenericPopupButton btnData)
	{
		UnityEvent btnPressedEvent = btnData.onButtonPressed;
		// A button given no event, such as one made by the text-only GenericPopupButton
		// constructor, still dismisses the popup through dismissPopupEvent.
		if (btnPressedEvent == null)
		{
			btnPressedEvent = dismissPopupEvent;
		}
		btn.Init(btnData.buttonText, btnData.idleSprite, btnData.pressedSprite, btnPressedEvent);
	}

    /// <summary>
    /// Does nothing without a GenericPopupContext. A layoutType outside the named values (for
    /// example 0, the default) falls to the empty default branch and leaves button visibility as it
    /// was.
    /// </summary>
    public virtual void InitLayout()
    {
        GenericPopupContext context = GetContext<GenericPopupContext>();
        if(context != null)
        {
			semiTransparentBkg.enabled = context.hasSemiTransparentArea;

            closeBtn.SetActive(context.hasCloseButton);

            popupText.SetText(context.popupText);

            switch(context.layoutType)
            {
                case GenericPopupLayoutEnum.MESSAGE_BUTTONS:
                case GenericPopupLayoutEnum.ONE_BUTTON: //Popup con un bot鏮
                {
					buttonsArea.gameObject.SetActive(true);

                    // One-button layouts show only the right button and use the first entry of
                    // buttonsList.
                    btnLeft.gameObject.SetActive(false);
                    btnRight.gameObject.SetActive(true);

                    Util.Assert(context.buttonsList.Count > 0, "Missing popup button data. Layout => One Button");

					SetButtonData(btnRight, context.buttonsList[0]);
                }
                break;

                case GenericPopupLayoutEnum.TITLE_MESSAGE_BUTTONS:
                case GenericPopupLayoutEnum.TWO_BUTTONS: //Popup con dos botones
                {
					buttonsArea.gameObject.SetActive(true);

					btnLeft.gameObject.SetActive( true );
					btnRight.gameObject.SetActive( true );

					Util.Assert(context.buttonsList.Count > 1, "Missing popup button data. Layout => Two Buttons");

					// Two-button layouts give buttonsList[0] to the left button and buttonsList[1]
					// to the right; any further entries are ignored.
					SetButtonData(btnLeft, context.buttonsList[0]);
					SetButtonData(btnRight, context.buttonsList[1]);
                }
                break;

                case GenericPopupLayoutEnum.NO_BUTTONS: //Popup sin botones
                {
					buttonsArea.gameObject.SetActive(false);

                    // Without buttons, the text is moved to local (0.5, 0.5) and keeps its current
                    // world z.
                    popupText.transform.localPosition = new UnityEngine.Vector3(0.5f, 0.5f, popupText.transform.position.z);
                    if (context.dismissOnPressOutside)
                    {
                        // This replaces the input receiver's click event, so a click on it invokes
                        // dismissPopupEvent.
                        GetComponent<Gfx2DInputReceiverGeneric>().onPointerClick = dismissPopupEvent;
                    }
                }
                break;

                default:
                break;
            }
        }
    }

    public void OnDismissEvent()
    {
		dismissPopupEvent.Invoke();
    }

    public override void OnOpen()
    {
        base.OnOpen();

        Rect2D.RefreshLayout();
        InitLayout();
    }
}
