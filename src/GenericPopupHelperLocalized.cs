/*
 * Treats a definition's body and button texts as keys and localizes them before showing the popup.
 * When hasFormatString is set, args fill the localized body; for example, a body reading {0} wins
 * with args 3 becomes 3 wins.
 */
using UnityEngine;
using MelmeVio.Data;

public class GenericPopupHelperLocalized : GenericPopupHelper
{
	override protected void OpenPopup(PopupDefinition def, string[] args)
	{
        GenericPopupContext context = (GenericPopupContext)def;
        
        if(context != null)
		{

			context.popupText = LocalizedTextsManager.Instance.GetLocalizedText(context.popupText);

			if (def.hasFormatString)
			{
				context.popupText = string.Format(context.popupText, args);
			}
            
            for (int i = 0; i < context.buttonsList.Count; ++i)
            {
                context.buttonsList[i].buttonText = LocalizedTextsManager.Instance.GetLocalizedText(context.buttonsList[i].buttonText);
            }
            
            WindowManager.Instance.ShowGenericPopup(context);
        }
	}
}
