/*
 * Opens generic popups from definitions set up in the Inspector, looked up by id. Each definition
 * converts into a new GenericPopupContext carrying its text, background, close button, layout and
 * buttons. Subclasses override OpenPopup to change the texts before the popup is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using MelmeVio.Data;
using MelmeVio.UI;


/// <summary>
/// Helper to show popups using data defined in Inspector, makes easier to show generic popups defining parameters in editor and reduces lines of code
/// </summary>
public class GenericPopupHelper : MonoBehaviour
{
    [System.Serializable]
    public class PopupDefinitionButton
    {
		public string buttonText;
        public Sprite buttonIdleSprite;
        public Sprite buttonPressedSprite;
        public Sprite buttonDisabledSprite;
        public UnityEvent onClick; 
    }
    
    [System.Serializable]
    public class PopupDefinition
    {        
        public string definitionId;
        public GenericPopupLayoutEnum type;
        public string bodyText;

        public bool hasCloseBtn;

		public bool hasBkg = true;

        public bool hasFormatString;

        public List<PopupDefinitionButton> buttons;

        /// <summary>
        /// Each cast builds a new context, so changing the context never changes the definition;
        /// dismissOnPressOutside stays false.
        /// </summary>
        public static explicit operator GenericPopupContext(PopupDefinition def)
        {
            GenericPopupContext _context = new GenericPopupContext();

			_context.popupText = def.bodyText;
			_context.hasSemiTransparentArea = def.hasBkg;
			_context.hasCloseButton = def.hasCloseBtn;
            _context.layoutType = def.type;

            
            // Buttons keep the definition's order, which decides which is left and which is right
            // in a two-button popup.
            foreach( PopupDefinitionButton btn in def.buttons)
            {
                GenericPopupButton btnCtxt = new GenericPopupButton();

                btnCtxt.buttonText = btn.buttonText;
                btnCtxt.idleSprite = btn.buttonIdleSprite;
                btnCtxt.pressedSprite = btn.buttonPressedSprite;
                btnCtxt.onButtonPressed = btn.onClick;

                _context.buttonsList.Add(btnCtxt);
            }

            return _context;
        }
    };

    public List<PopupDefinition> popupDef;
	public void Show(string definitionId, params string[] args)
	{
		// The first definition with a matching id is used, so any later definition with the same
		// id is never reached.
		PopupDefinition def = popupDef.Find((x) => { return x.definitionId == definitionId; });
		Util.Assert(def != null, "Popup definition " + definitionId + " not found");
		OpenPopup(def, args);
	}

	protected virtual void OpenPopup(PopupDefinition def, params string[] args)
	{
		// The base version ignores args and shows bodyText as it stands.
		WindowManager.Instance.ShowGenericPopup((GenericPopupContext)def);
	}
}
