/*
 * Shows the definition's popup with args[0] as its body text, so at least one argument is
 * required.
 */
using UnityEngine;

public class GenericPopupHelperNotLocalized : GenericPopupHelper
{
	override protected void OpenPopup(PopupDefinition def, string[] args)
	{
		GenericPopupContext context = (GenericPopupContext)def;

		if (context != null)
		{
			context.popupText = args[0];

			WindowManager.Instance.ShowGenericPopup(context);
		}
	}
}
