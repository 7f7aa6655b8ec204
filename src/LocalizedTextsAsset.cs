/*
 * Holds localized strings as an editable asset: each entry pairs a text id with per-language
 * versions, and lookups go by id first, then by language, returning null when either is missing.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LocalizedTextsAsset", menuName = "Texts/LocalizedTextsAsset", order = 1)]
public class LocalizedTextsAsset : ScriptableObject
{
	[System.Serializable]
	public class TextForLanguage
	{
		public SystemLanguage language;
		[TextArea(1,10)]
		public string text;
	}

	[System.Serializable]
	public class LocalizedText
	{
		public string textId;
		public List<TextForLanguage> localizations = new List<TextForLanguage>();

		public string GetTextForLanguage(SystemLanguage lang)
		{
			// Find returns the first match, so if a language appears twice only its first text can
			// be reached.
			TextForLanguage localization = localizations.Find(x => x.language == lang);
			if (localization != null)
			{
				return localization.text;
			}
			return null;
		}
	}

	public List<LocalizedText> text_data = new List<LocalizedText>();

	public string GetTextForLanguage(string textId, SystemLanguage lang)
	{
		LocalizedText text = text_data.Find(x => x.textId == textId);
		if (text != null)
		{
			return text.GetTextForLanguage(lang);
		}
		return null;
	}
}
