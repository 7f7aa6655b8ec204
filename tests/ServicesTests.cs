/*
 * These tests check persistence by building only the managers a feature needs in the test engine
 * and calling their init hooks by hand. A restart is modelled by EngineHost.Reset on the same
 * dataPath followed by the same start helper, so a value counts as persisted only if it is there
 * after the second start. Analytics are checked through the files they write and notifications
 * through the recorded AndroidJavaObject calls. Localization and quality are checked through
 * component state after a frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelmeVio;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ServicesTests : GameTest
{
    /// <summary>
    /// Enables the settings object by hand and then inits the analytics manager. Calling this again
    /// after a reset models a second app session over the same data files.
    /// </summary>
    static void StartAnalytics() {
        ScriptableObject.CreateInstance<SystemSettings>().OnEnable();
        AddManager<AnalyticsManager>("Analytics").GetComponent<ManagerComponent>().OnInit();
    }

    [Fact]
    public void AnalyticsEventsAreCachedAcrossSessionsAndFlushedToTheTransports() {
        // One event creates the cache file but no log yet, so the event is held in analytics.dat
        // rather than written straight to the transports.
        StartAnalytics();
        Statistics.SendEventLevelUp(1, 2);
        string log = Path.Combine(dataPath, "analytics.log");
        Assert.True(File.Exists(Path.Combine(dataPath, "analytics.dat")));
        Assert.False(File.Exists(log));

        // Reset leaves the files under dataPath in place, so the second session starts with the
        // cached level-up event still pending.
        EngineHost.Reset(dataPath);
        StartAnalytics();
        int sent = 0;
        // Sends until the log appears, capped at five sends so the loop always ends. For example,
        // a flush after the fourth send logs levelUp and then gems_0 to gems_3. That is five
        // lines, and the last is gems_3, which is gems_(sent-1).
        while (!File.Exists(log) && sent < 5) {
            Statistics.SendIapError("gems_" + sent++, "cancelled");
        }
        string[] lines = File.ReadAllLines(log);
        Assert.Equal(5, lines.Length);
        Assert.Contains(lines, line => line.Contains("levelUp"));
        Assert.Contains("gems_" + (sent - 1), lines[4]);
    }

    /// <summary>
    /// The managers that hold the local database, as the main scene starts them (by priority).
    /// </summary>
    static void StartLocalData() {
        AddManager<SerializationManager>("Serialization");
        ScenarioManager scenarios = AddManager<ScenarioManager>("Scenarios");
        scenarios.scenarioManagerAsset = ScriptableObject.CreateInstance<ScenarioManagerAsset>();
        scenarios.GetComponent<ManagerComponent>().priority = 50;
        GameplayManager gameplay = AddManager<GameplayManager>("Gameplay");
        gameplay.levelManager = gameplay.gameObject.AddComponent<LevelManager>();
        // Collects every ManagerComponent in the scene and sorts them ascending by priority, so
        // lower values init first. Only the scenario manager's priority is set explicitly.
        List<ManagerComponent> managers = new List<ManagerComponent>(UnityEngine.Object.FindObjectsOfType<ManagerComponent>());
        managers.Sort((a, b) => a.priority.CompareTo(b.priority));
        // All managers finish OnInit before any OnPostInit runs, which matches the two passes of
        // the main scene.
        managers.ForEach(m => m.OnInit());
        managers.ForEach(m => m.OnPostInit());
        EngineHost.Step(2);
    }

    [Fact]
    public void GeneralSettingsAndPhoneCallsAreKeptInTheDatabaseUntilItsVersionChanges() {
        StartLocalData();
        LevelManager.Instance.HasSeenIntro = true;
        LevelManager.Instance.SetIntKey("lastDeck", 7);
        // For a key that was never written, GetIntKey returns the supplied default, which is 5
        // here.
        Assert.Equal(5, LevelManager.Instance.GetIntKey("missing", 5));
        DateTime callStart = new DateTime(2024, 5, 1, 10, 0, 0);
        // The start date is stored as its current-culture string. The later equality check needs
        // it to parse back to the same DateTime.
        SerializationManager.Instance.UpdatePhonecallsData(callStart.ToString(), 22);

        EngineHost.Reset(dataPath);
        StartLocalData();
        Assert.True(LevelManager.Instance.HasSeenIntro);
        // HasSeenFirstInput was never set, so it still reads false. This confirms that only
        // written values came back, not a blanket true.
        Assert.False(LevelManager.Instance.HasSeenFirstInput);
        Assert.Equal(7, LevelManager.Instance.GetIntKey("lastDeck"));
        Assert.Equal(22, ScenarioManager.Instance.lastPhonecallPlayedId);
        Assert.Equal(callStart, ScenarioManager.Instance.phonecallStartDate);

        // A database saved by another version of the game is wiped at start.
        new SqliteDatabase(Statistics.databaseFileName).ExecuteNonQuery("UPDATE Config SET Value = '2' WHERE Name = 'Version'");
        // The Version row now reads '2', so this start sees a database from another version. The
        // flag and the phone call id fall back to their defaults, and the row is rewritten to "3".
        EngineHost.Reset(dataPath);
        StartLocalData();
        Assert.False(LevelManager.Instance.HasSeenIntro);
        Assert.Equal(-1, ScenarioManager.Instance.lastPhonecallPlayedId);
        Assert.Equal("3", new SqliteDatabase(Statistics.databaseFileName).ExecuteQuery("SELECT Value FROM Config WHERE Name = 'Version'").Rows[0]["Value"]);
    }

    /// <summary>
    /// The notification objects of the main scene, with the energy bar full in 90 minutes.
    /// </summary>
    static void StartNotifications() {
        ScriptableObject.CreateInstance<SystemSettings>().OnEnable();
        AddManager<LocalSettings>("LocalSettings").GetComponent<ManagerComponent>().OnInit();
        LocalizedTextsManager texts = AddManager<LocalizedTextsManager>("Texts");
        texts.asset = EngineHost.LoadAsset<LocalizedTextsAsset>("Texts/LocalizedTextsAsset");
        texts.GetComponent<ManagerComponent>().OnInit();
        // The energy end time is 90 minutes ahead in UTC, formatted as yyyy-MM-dd HH:mm:ss. The
        // notification delay is derived from this value.
        new GameObject("Energy").AddComponent<UserEnergyManager>().SyncEnergy(DateTime.UtcNow.AddMinutes(90).ToString("yyyy-MM-dd HH:mm:ss"));
        new GameObject("Notifications").AddComponent<LocalNotidicationManager_Specific>();
        EngineHost.Step();
        // Clearing after the first frame leaves only the calls made by the pause events that
        // follow.
        AndroidJavaObject.calls.Clear();
    }

    [Fact]
    public void LeavingTheGameSchedulesTheEnergyNotificationAndComingBackCancelsIt() {
        StartNotifications();
        EngineHost.SendApplicationPause(true);
        AndroidJavaCall scheduled = Assert.Single(AndroidJavaObject.calls, c => c.method == "SetNotification");
        // The delay in args[1] is in milliseconds. 89 * 60 * 1000 is 5,340,000, which is 89
        // minutes, and the upper bound is 100 hours.
        Assert.Equal(LocalNotidicationManager_Specific.CHANNEL_ENERGY_FULL, scheduled.args[0]);
        // Due when the bar is full, moved into waking hours.
        Assert.InRange((long)scheduled.args[1], 89 * 60 * 1000L, 100 * 60 * 60 * 1000L);
        Assert.Equal("Energy full", scheduled.args[2]);

        EngineHost.SendApplicationPause(false);
        // The list still holds the earlier SetNotification, so the calls are filtered by method
        // and exactly one CancelNotification must appear.
        Assert.Equal(LocalNotidicationManager_Specific.CHANNEL_ENERGY_FULL, Assert.Single(AndroidJavaObject.calls, c => c.method == "CancelNotification").args[0]);

        // Switched off in the options: nothing is scheduled.
        LocalNotificationManager.notificationIsOn = false;
        // Without this clear, the SetNotification from the first pause would still be in the list.
        AndroidJavaObject.calls.Clear();
        EngineHost.SendApplicationPause(true);
        Assert.DoesNotContain(AndroidJavaObject.calls, c => c.method == "SetNotification");
    }

    [Fact]
    public void TextsAreLocalizedAtStartAndTheQualityFollowsTheDevice() {
        LocalizedTextsManager texts = AddManager<LocalizedTextsManager>("Texts");
        texts.asset = EngineHost.LoadAsset<LocalizedTextsAsset>("Texts/LocalizedTextsAsset");
        texts.GetComponent<ManagerComponent>().OnInit();
        GameObject label = new GameObject("Label", typeof(Gfx2DRect));
        Gfx2DMesh_Text mesh = label.AddComponent<Gfx2DMesh_Text>();
        label.AddComponent<LocalizedTextsComponent>().textId = "TXT_TAP_TO_CONTINUE";
        // One frame lets the LocalizedTextsComponent push the text for its id into the mesh on the
        // same object.
        EngineHost.Step();
        Assert.Equal("Tap to continue", mesh.text);

        GameQualityData quality = EngineHost.LoadAsset<GameQualityData>("Settings/GameQualityData");
        StartQuality(quality);
        Assert.Equal((int)GameQualityData.QualityCustomType.Medium, QualitySettings.GetQualityLevel());
        // Adds an override for this machine's SystemInfo.deviceModel to the loaded asset, so the
        // next start picks Low instead of the Medium default.
        quality.qualityOverrides.Add(new GameQualityData.Entry { deviceModel = SystemInfo.deviceModel, quality = GameQualityData.QualityCustomType.Low });
        StartQuality(quality);
        Assert.Equal((int)GameQualityData.QualityCustomType.Low, QualitySettings.GetQualityLevel());
    }

    /// <summary>
    /// The object stays inactive until qualityData is assigned. AddComponent on an active object
    /// would run Awake and OnEnable before the data is set.
    /// </summary>
    static void StartQuality(GameQualityData data) {
        GameObject go = new GameObject("Quality");
        go.SetActive(false);
        go.AddComponent<GameQuality>().qualityData = data;
        go.SetActive(true);
    }
}
