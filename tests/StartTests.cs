/*
 * These tests run whole app starts against a game server that is started once for the class over a
 * temporary copy of its data. Each Launch resets the engine and the static fields that outlive a
 * run. Two Launch calls in one test therefore act as two runs on the same device, since dataPath
 * survives the reset. Tests read back what the server stored from state.json. They script failures
 * by swapping a server file for the length of a using block. Frames run through RunUntil with a
 * frame cap, and legal documents are agreed on each frame unless told otherwise.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Legal;
using MelmeVio.Data;
using MelmeVio.User;
using PELDENOR.AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The program's start as the host runs it (host/Scenes.cs): scene 0, LoaderScene, MainScene,
/// against the server stand-in, started for this class on a free port over a copy of its data.
/// </summary>
[Collection("engine")]
public class StartTests : GameTest, IClassFixture<StartTests.Server>
{
    /// <summary>
    /// xUnit creates this object once for the test class and disposes it after the last test. The
    /// copy lets tests rewrite server files without touching ServerData.
    /// </summary>
    public class Server : IDisposable
    {
        /// <summary>
        /// A new Guid in "N" format is 32 hex digits with no hyphens, which gives each class
        /// instance its own directory.
        /// </summary>
        public readonly string data = Path.Combine(Path.GetTempPath(), "start-server-" + Guid.NewGuid().ToString("N"));
        public readonly string url;

        public Server() {
            string source = ServerData;
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
                string copy = Path.Combine(data, Path.GetRelativePath(source, file));
                // File.Copy does not create missing folders, so each file's folder is created
                // first, keeping the relative layout of the source.
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // Other test classes' servers share the stand-in's data and state: both stay in place.
            url = StartServer(data, Path.Combine(data, "state.json"));
        }

        /// <summary>
        /// The id is used as the string key under "players". A missing player gives null, because
        /// the JsonObject indexer returns null for an absent key.
        /// </summary>
        public JsonNode Player(int id) {
            return Players()[id.ToString()];
        }

        public int PlayerCount() {
            return Players().Count;
        }

        /// <summary>
        /// Parses state.json on every call, so each read sees what the server has written up to
        /// that moment.
        /// </summary>
        JsonObject Players() {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "state.json")))["players"].AsObject();
        }

        public void Dispose() {
            // Stops the server once all tests of the class have run.
            GameServerStandIn.GameServer.Stop();
        }
    }

    readonly Server server;
    readonly string bundleFile;

    public StartTests(Server _server) {
        server = _server;
        // The local path of the mandatory bundle after download. It is compared against the
        // server's copy of the same file.
        bundleFile = Path.Combine(dataPath, "AssetBundles", "7", "MANDATORY", "main_bundle_scene");
    }

    /// <summary>
    /// A run of the app on this device: a fresh engine and the statics the game keeps for the
    /// process's lifetime back at their start values, then scene 0.
    /// </summary>
    void Launch(Action<SystemSettings> configure = null) {
        // Reset keeps dataPath but not the static fields. Those are set back by reflection, or a
        // second Launch would inherit the first run's bundle check state and attempt count.
        EngineHost.Reset(dataPath);
        SetStatic(typeof(AssetBundlesManager), "bMandatoryChecked", true);
        SetStatic(typeof(AssetBundlesManager), "nLastTimeChecked", 0L);
        // Three attempts. The retry test expects exactly this many retry popups.
        SetStatic(typeof(AssetBundlesManager), "nRemainingAttempts", 3);
        AssetBundlesManager.downloadAssetStarted = false;
        SetStatic(typeof(MelmeVioSplashScreen), "cycleAnimStarted", false);
        // The server address is set before configure runs, and configure runs before the scenes
        // are registered. A test can therefore change any setting before scene 0 reads it.
        Scenes.Settings.serverAddressLive = server.url;
        configure?.Invoke(Scenes.Settings);
        Scenes.RegisterAll();
        EngineHost.LoadFirstScene();
    }

    static void SetStatic(Type type, string field, object value) {
        // Looks up a private static field by name. A wrong name makes GetField return null, and
        // the call then throws NullReferenceException.
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }

    static string Window() {
        // Returns null until a WindowManager exists, which means no window is open yet.
        return WindowManager.Instance == null ? null : WindowManager.Instance.GetCurrentWindowId();
    }

    /// <summary>
    /// Frames until a window opens, the player agreeing to each legal document shown.
    /// </summary>
    static bool RunToWindow(bool agree = true) {
        // Runs up to 400 frames. With agree false, no legal document is accepted, so reaching a
        // window shows that none blocked the start.
        return EngineHost.RunUntil(() => {
            if (agree) {
                Scenes.AgreeLegal();
            }
            return Window() != null;
        }, 400);
    }

    static bool RunToScene(string scene) {
        // Runs up to 200 frames and agrees to any legal document on each frame, until the named
        // scene is active.
        return EngineHost.RunUntil(() => {
            Scenes.AgreeLegal();
            return SceneManager.GetActiveScene().name == scene;
        }, 200);
    }

    /// <summary>
    /// Replaces a file of the server's data for the test's length.
    /// </summary>
    IDisposable ServerFile(string relativePath, string content) {
        string file = Path.Combine(server.data, relativePath);
        // Reads the original bytes first, so the file must already exist. Null content deletes the
        // file instead of writing it.
        byte[] original = File.ReadAllBytes(file);
        if (content == null) {
            File.Delete(file);
        } else {
            File.WriteAllText(file, content);
        }
        // Restore writes the saved bytes back, recreating a deleted file. Inside a using block
        // this runs even when an assertion throws.
        return new Restore(() => File.WriteAllBytes(file, original));
    }

    class Restore : IDisposable
    {
        readonly Action undo;
        public Restore(Action _undo) { undo = _undo; }
        public void Dispose() { undo(); }
    }

    /// <summary>
    /// A first run of a new player. It ends at the tutorial intro, with the static data loaded
    /// without error, credentials saved, and entity 5 at 500.
    /// </summary>
    [Fact]
    public void AFirstRunGoesFromTheLegalScreenThroughTheBundlesToTheFirstMenuWithItsData() {
        Launch();
        Assert.True(RunToWindow());
        Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().name);
        // A new player has not finished the tutorial: the start ends at its intro.
        Assert.Equal("tutorialIntroMenu", Window());
        Assert.True(StaticDataManager.Instance.IsInited());
        Assert.False(StaticDataManager.Instance.HadError());
        Assert.True(User.Instance.GetUserCredentials.id > 0);
        Assert.True(File.Exists(Path.Combine(dataPath, "credentials.txt")));
        Assert.Equal(500, User.Instance.GetInventory.currency_inventory.GetEntityAmount(5));
        Assert.True(User.Instance.HasBattleProgressDownload);
    }

    [Fact]
    public void TheLegalDocumentsArePagedWithPlayOnceAgreedThenTheNewPlayerIsRegisteredAndItsAcceptancePosted() {
        Launch();
        LegalManager legal = LegalManager.Instance;
        Assert.True(EngineHost.RunUntil(() => legal.legalPanel.gameObject.activeSelf, 100));
        Assert.StartsWith("End user licence agreement", legal.eulaText.text);
        Assert.False(RequestManagerPlayer.Instance.HasCredentials());

        // Unticked, Play shows greyed and does nothing; ticked and unticked again, the same.
        Tap(legal.dummyButton);
        Tap(legal.eulaAgreeToggle);
        Tap(legal.eulaAgreeToggle);
        Assert.False(legal.continueButton.gameObject.activeSelf);
        Tap(legal.dummyButton);
        Assert.StartsWith("End user licence agreement", legal.eulaText.text);
        Tap(legal.eulaAgreeToggle);
        Tap(legal.continueButton);
        Assert.StartsWith("Privacy policy", legal.eulaText.text);
        Assert.Equal("PLAY", legal.playTextList[0].text);
        // Each document is agreed on its own.
        Assert.False(legal.eulaAgreeToggle.isOn || legal.continueButton.gameObject.activeSelf);
        Tap(legal.eulaAgreeToggle);
        Tap(legal.continueButton);
        Assert.False(legal.continueButton.gameObject.activeSelf);

        // The accepted documents reach the server, which stores "1" for both under the new
        // player's id.
        Assert.True(RunToScene(Scenes.LoaderScene));
        JsonNode player = server.Player(User.Instance.GetUserCredentials.id);
        Assert.Equal("1", (string)player["eula"]["eula"]);
        Assert.Equal("1", (string)player["eula"]["privacy"]);
    }

    [Fact]
    public void TooLittleFreeSpaceStopsAtTheCloseAppPopupBeforeTheLegalScreen() {
        // ulong.MaxValue is more space than any device has, so the check always fails. After 30
        // frames the close popup is up and the legal panel never showed.
        Launch(settings => settings.minSpaceStartGame = ulong.MaxValue);
        EngineHost.Step(30);
        Assert.Equal(LegalManager.LegalStartCheck.FAILED, LegalManager.HasPassedPreload);
        Assert.False(LegalManager.Instance.legalPanel.gameObject.activeSelf);
        UnityGenericPopup popup = UnityEngine.Object.FindObjectOfType<UnityGenericPopup>();
        Assert.Contains(popup.GetComponentsInChildren<Text>(), t => t.text == Scenes.Settings.errorNoSpace);
        Button close = Assert.Single(popup.GetComponentsInChildren<Button>());
        Assert.Equal("Close App", close.GetComponentInChildren<Text>().text);

        // The single button is clicked directly, and one frame later the engine records a quit
        // request.
        close.OnPointerClick(null);
        EngineHost.Step();
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void TheMandatoryBundleIsDownloadedCheckedAndReDownloadedWhenTheServerChangesIt() {
        Launch();
        // The downloaded bundle must match the served file byte for byte as text.
        Assert.True(RunToScene(Scenes.MainScene));
        string served = File.ReadAllText(Path.Combine(server.data, "bundles", "MANDATORY", "main_bundle_scene"));
        Assert.Equal(served, File.ReadAllText(bundleFile));

        // A new build of the bundle on the server: its hash in the list changes.
        string changed = served + "\n";
        using (ServerFile("bundles/MANDATORY/main_bundle_scene", changed)) {
            Launch();
            Assert.True(RunToScene(Scenes.MainScene));
            Assert.Equal(changed, File.ReadAllText(bundleFile));
        }
    }

    [Fact]
    public void ABundleWhoseDownloadDoesNotMatchItsListedHashIsDeletedAndARestartOffered() {
        string original = File.ReadAllText(Path.Combine(server.data, "bundles", "MANDATORY", "main_bundle_scene"));
        Launch();
        // Waits until the bundle list, with its hashes, has been fetched from the unchanged file.
        Assert.True(EngineHost.RunUntil(() => {
            Scenes.AgreeLegal();
            return AssetBundlesManager.Instance != null && AssetBundlesManager.Instance.GetState() == AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_DONE;
        }, 200));
        // The file changes on the server after its hash was listed.
        using (ServerFile("bundles/MANDATORY/main_bundle_scene", original + " ")) {
            Assert.True(EngineHost.RunUntil(() => AssetBundlesManager.Instance.GetState() == AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_FILE_HASH_ERROR, 100));
        }
        Assert.False(File.Exists(bundleFile));
        UnityGenericPopup popup = UnityEngine.Object.FindObjectOfType<UnityGenericPopup>();
        Assert.Equal("Restart App", Assert.Single(popup.GetComponentsInChildren<Button>()).GetComponentInChildren<Text>().text);
        EngineHost.Step(30);
        Assert.Equal(Scenes.LoaderScene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AMandatoryBundleTheServerFailsToSendIsRetriedOnTheAttemptsLeftThenTheCheckEnds() {
        Launch();
        Assert.True(EngineHost.RunUntil(() => {
            Scenes.AgreeLegal();
            return AssetBundlesManager.Instance != null && AssetBundlesManager.Instance.GetState() == AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_DONE;
        }, 200));
        int retries = 0;
        // With the bundle file deleted on the server, each failed download shows a popup whose
        // single button retries. Each click is counted until the game state returns to ABG_IDLE,
        // within 1000 frames.
        using (ServerFile("bundles/MANDATORY/main_bundle_scene", null)) {
            Assert.True(EngineHost.RunUntil(() => {
                UnityGenericPopup popup = UnityEngine.Object.FindObjectOfType<UnityGenericPopup>();
                if (popup != null) {
                    Assert.Single(popup.GetComponentsInChildren<Button>()).OnPointerClick(null);
                    retries++;
                }
                return AssetBundlesManager.Instance.GetGameState() == ABGameStates.ABG_IDLE;
            }, 1000));
        }
        // Three retries, matching the three attempts set in Launch.
        Assert.Equal(3, retries);
    }

    [Fact]
    public void ASecondRunStartsWithoutTheLegalScreenOrRegistrationAndKeepsTheLocalSettings() {
        Launch();
        Assert.True(RunToWindow());
        // The id and the server's player count are recorded so the second run can show that it
        // registered no new player.
        int id = User.Instance.GetUserCredentials.id;
        int players = server.PlayerCount();
        LevelManager.Instance.SetBoolKey("startTest", true);
        LocalSettings.MusicOn = false;

        Launch();
        // Runs without agreeing. A window is still reached, so no legal screen appears on a second
        // run.
        Assert.True(RunToWindow(false));
        Assert.Equal("tutorialIntroMenu", Window());
        // The bundle, unchanged on the server, is not fetched again.
        Assert.False(AssetBundlesManager.downloadAssetStarted);
        Assert.Equal(id, User.Instance.GetUserCredentials.id);
        Assert.Equal(players, server.PlayerCount());
        Assert.True(LevelManager.Instance.GetBoolKey("startTest"));
        Assert.False(LocalSettings.MusicOn);
    }

    [Fact]
    public void ADecimalSettingOfTheServerReadsTheSameWhereTheDevicesLanguageWritesADecimalComma() {
        string settings = File.ReadAllText(Path.Combine(server.data, "game_settings.json"));
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE the decimal separator is a comma, so parsing "1.25" by the current culture
        // would not give 1.25.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            // Replace rewrites every "[" in the file, putting the speed entry at the head of each
            // JSON array.
            using (ServerFile("game_settings.json", settings.Replace("[", "[{\"key\": \"gameplay_speed_factor\", \"value\": \"1.25\"},"))) {
                Launch();
                Assert.True(RunToWindow());
            }
            Assert.Equal(1.25f, SystemSettings.Instance.GamePlaySpeed);
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheSettingsAreTheServersOnceItsTablesArriveAndALoadingErrorShowsTheTextsAssetsPopup() {
        // cards.json is deleted for this run. After one frame the energy maximum is still the
        // local 200, and once a window opens it is the server's 20, even though a table failed to
        // load.
        using (ServerFile("cards.json", null)) {
            Launch();
            EngineHost.Step();
            Assert.Equal(200, SystemSettings.Instance.EnergyMaxPoints);
            Assert.True(RunToWindow());
        }
        Assert.Equal(20, SystemSettings.Instance.EnergyMaxPoints);
        Assert.True(StaticDataManager.Instance.HadError());
        Assert.Equal("genericIconPopup", Window());
        GenericIconPopup popup = GameObject.Find("genericIconPopup").GetComponent<GenericIconPopup>();
        Assert.Equal("Connection lost", popup.titleRef.text);
        Assert.StartsWith("Connection with the server has been lost.", popup.popupText.text);
        // The failed loading opens no menu.
        EngineHost.Step(100);
        Assert.Equal("genericIconPopup", Window());
    }
}
