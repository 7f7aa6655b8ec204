/*
 * Maps each card class to a localization key and to a collection bookmark, and resolves the
 * localized class name through the text manager.
 */
using System;
using UnityEngine;

public static class CardClassExtension
{
	/// <summary>
	/// Unlisted classes log an error and return an empty key.
	/// </summary>
	public static string LocalizedId(this CardClass _type)
	{
		switch (_type)
		{
		case CardClass.GUARDIANS:
			return "TXT_AGENCY";
		case CardClass.ALIEN_ALLIANCE:
			return "TXT_CHURCH";
		case CardClass.UNIT:
			return "TXT_UNIT";
		case CardClass.CYBORGS:
			return "TXT_THE_CULT";
		case CardClass.NEUTRALS:
			return "TXT_NEUTRALS";
		default:
			Debug.LogError("Type not supported:" + _type);
			return string.Empty;
		}
	}

	/// <summary>
	/// The collection bookmark of the class; the bookmarks are named like the classes' texts above.
	/// </summary>
	public static ClassBookmarkType ToClassBookmark(this CardClass _type)
	{
		// Unlisted classes map to Invalid, with no error logged.
		switch (_type)
		{
		case CardClass.GUARDIANS:
			return ClassBookmarkType.AGENCY;
		case CardClass.ALIEN_ALLIANCE:
			return ClassBookmarkType.CHURCH;
		case CardClass.UNIT:
			return ClassBookmarkType.UNIT;
		case CardClass.CYBORGS:
			return ClassBookmarkType.THE_CULT;
		case CardClass.NEUTRALS:
			return ClassBookmarkType.NEUTRALS;
		default:
			return ClassBookmarkType.Invalid;
		}
	}

	/// <summary>
	/// Passes LocalizedId's key to the text manager, including the empty key for unlisted classes.
	/// </summary>
	public static string LocalizedName(this CardClass _type)
	{
		return LocalizedTextsManager.Instance.GetLocalizedText(LocalizedId(_type));
	}
}
