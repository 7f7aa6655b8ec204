using System;

/// <summary>
/// One line of a story: who speaks (name, portrait), the text (a localized text id whose {0} is
/// the player's name), and optional background, special item and voice-over.
/// </summary>
[Serializable]
public class DialogueLine
{
    public string displayName;
    public string textId;
    public ResourceGeneric face;
    public bool faceFlipHorizontal;
    public ResourceGeneric dialogueBackground;
    public ProductAsset specialItem;
    public bool useOtherColor;
    public ResourceGeneric voiceOver;

    public string FormatedTextLine
    {
        get { return string.Format(LocalizedTextsManager.Instance.GetLocalizedText(textId), MelmeVio.User.User.Instance.Name); }
    }
}
