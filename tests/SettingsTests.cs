/*
 * Two checks. LocalSettings values written before EngineHost.Reset are read back by a fresh
 * manager's init. A text lookup prefers English, and an unknown id gets a marked fallback.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SettingsTests : GameTest
{
    [Fact]
    public void LocalSettingsKeepTheirValuesAcrossARestart() {
        // On fresh data, MusicOn defaults to true.
        AddManager<LocalSettings>("LocalSettings").GetComponent<ManagerComponent>().OnInit();
        Assert.True(LocalSettings.MusicOn);
        LocalSettings.MusicOn = false;
        LocalSettings.AnnouncementsSeen = "a1;a2";

        EngineHost.Reset(dataPath);
        // Reset drops the singleton, so the next init has to load the values from disk.
        Assert.Null(LocalSettings.Instance);
        AddManager<LocalSettings>("LocalSettings").GetComponent<ManagerComponent>().OnInit();
        Assert.False(LocalSettings.MusicOn);
        // SfxOn was never written, so it keeps its default.
        Assert.True(LocalSettings.SfxOn);
        Assert.Equal("a1;a2", LocalSettings.AnnouncementsSeen);
    }

    [Fact]
    public void LocalizedTextsResolveInEnglishWithAMarkerForMissingIds() {
        LocalizedTextsAsset asset = ScriptableObject.CreateInstance<LocalizedTextsAsset>();
        LocalizedTextsAsset.LocalizedText text = new LocalizedTextsAsset.LocalizedText { textId = "play" };
        // French is listed before English, yet the lookup returns "Play", so the list order does
        // not pick the language.
        text.localizations.Add(new LocalizedTextsAsset.TextForLanguage { language = SystemLanguage.French, text = "Jouer" });
        text.localizations.Add(new LocalizedTextsAsset.TextForLanguage { language = SystemLanguage.English, text = "Play" });
        asset.text_data.Add(text);
        LocalizedTextsManager manager = AddManager<LocalizedTextsManager>("Texts");
        manager.asset = asset;
        manager.GetComponent<ManagerComponent>().OnInit();

        Assert.Equal("Play", LocalizedTextsManager.Instance.GetLocalizedText("play"));
        // An unknown id returns "TEXT NOT FOUND! " followed by the id.
        Assert.Equal("TEXT NOT FOUND! quit", LocalizedTextsManager.Instance.GetLocalizedText("quit"));
    }
}
