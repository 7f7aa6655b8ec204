/*
 * Single-instance front end to one LocalizedTextsAsset: Awake registers the first instance, OnInit
 * fixes the language to English, and lookups replace a missing text with a visible marker.
 */
using UnityEngine;

public class LocalizedTextsManager : GenericComponent, IManager
{
    private static LocalizedTextsManager ms_instance = null;
    public static LocalizedTextsManager Instance
    {
        get
        {
            return ms_instance;
        }
    }

    public LocalizedTextsAsset asset;

	SystemLanguage currentLanguage;

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else if (ms_instance != this)
        {
            // A second manager removes only this component, and the first one stays as Instance.
            DestroyImmediate(this, true);
        }
    }

    public void OnInit()
    {
		currentLanguage = SystemLanguage.English;
    }

    public void OnPostInit()
    {
    }

    public string GetLocalizedText(string textId)
    {
		string text = asset.GetTextForLanguage(textId, currentLanguage);
		if (text != null)
		{
			return text;
		}
		// Example: an unknown id "intro" yields "TEXT NOT FOUND! intro", so callers get a string
		// instead of null.
		return "TEXT NOT FOUND! " + textId;
    }

}
