/*
 * Stores a flat list of string key/value pairs as JSON in a file under the persistent data path,
 * and exposes typed static properties over it. OnInit loads the file into the singleton's
 * LocalData, and every setter updates or adds its pair, then rewrites the whole file at once.
 * Booleans are stored as the strings "1" and "0" through the int helpers. When no instance exists,
 * getters return their defaults and setters are dropped.
 */
using System.IO;
using UnityEngine;

public class LocalSettings : GenericComponent, IManager
{
    #region private_variables
    private static LocalSettings ms_instance;
    private const string musicOnKey = "MusicOn";
    private const string sfxOnKey = "SfxOn";
    private const string notificationsOnKey = "NotificationsOn";
    private const string sagaIntroMovie = "SagaIntroMovie";
    private const string userNameChanged = "UserNameChanged";
    private const string announcementsSeen = "AnnouncementsSeen";
    private const string showStarterPackIcon = "ShowStarterPackIcon";
    private const string showStarterPackDetails = "ShowStarterPackDetails";
    private const string speedUpEnabled = "SpeedUpEnabled";
    private const string showDailyDealNotification = "ShowDailyDealNotification";
    private const string lastDailyDeals = "LastDailyDeals";
    /// <summary>
    /// FromJsonOverwrite fills this object in place. If the file is missing it stays empty, and
    /// every getter falls back to its default.
    /// </summary>
    private LocalData localdata = new LocalData();
    #endregion
    
    #region static_properties
    public static LocalSettings Instance { get { return ms_instance; } }
    #endregion

    #region static_properties
    private static string localSettingsFilename { get { return Path.Combine(Application.persistentDataPath, "LocalSettings"); } }
    #endregion

    /// <summary>
    /// Removes only the file; a live instance keeps its in-memory pairs and writes them all back on
    /// its next set.
    /// </summary>
    public static void Delete() {
        if (File.Exists(localSettingsFilename)) {
            File.Delete(localSettingsFilename);
        }
    }

    /// <summary>
    /// The first instance wins; any later one destroys just this component, not its GameObject.
    /// </summary>
    private void Awake() {
        // singleton
        if (ms_instance == null) {
            ms_instance = this;
        }
        else {
            DestroyImmediate(this);
        }
    }

    private void OnDestroy() {
        // ReferenceEquals skips Unity's overloaded equality, so a destroyed duplicate cannot clear
        // the surviving instance's reference.
        if (ReferenceEquals(ms_instance, this)) {
            ms_instance = null;
        }
    }

    public void OnInit() {
        if (File.Exists(localSettingsFilename)) {
            string data = File.ReadAllText(localSettingsFilename);
            JsonUtility.FromJsonOverwrite(data, localdata);
        }
    }

    public void OnPostInit() {
    }

    private void Save() {
        File.WriteAllText(localSettingsFilename, JsonUtility.ToJson(localdata));
    }

    #region Getter_Setter
    private string GetStringValueInternal(string key, string defaultValue) {
        // Find returns the first match; keys stay unique because SetStringValueInternal adds a
        // pair only when the key is absent.
        LocalData.KeyValue match = localdata.data.Find(kvpair => kvpair.key == key);
        return match == null ? defaultValue : match.value;
    }

    private void SetStringValueInternal(string key, string value) {
        LocalData.KeyValue match = localdata.data.Find(kvpair => kvpair.key == key);
        if (match == null) {
            match = new LocalData.KeyValue();
            match.key = key;
            localdata.data.Add(match);
        }
        match.value = value;
        // Every set rewrites the full file, so several setters in a row each cost one file write.
        Save();
    }
    
    private static string GetStringValue(string key, string defaultValue) {
        return ms_instance == null ? defaultValue : ms_instance.GetStringValueInternal(key, defaultValue);
    }

    private static void SetStringValue(string key, string value) {
        if (ms_instance != null) {
            ms_instance.SetStringValueInternal(key, value);
        }
    }

    private static int GetIntValue(string key, int defaultValue) {
        int retInt = defaultValue;
        // TryParse writes 0 to retInt when parsing fails, so a stored value such as "abc" reads as
        // 0, not as the default. A missing key parses defaultValue.ToString() back to the default.
        int.TryParse(GetStringValue(key, defaultValue.ToString()), out retInt);
        return retInt;
    }

    private static void SetInvValue(string key, int value) {
        SetStringValue(key, value.ToString());
    }

    private static bool GetBoolValue(string key, bool defaultValue) {
        // Any nonzero stored integer reads as true. For example, a default of true becomes "1",
        // which parses to 1 and returns true.
        return GetIntValue(key, defaultValue ? 1 : 0) != 0;
    }

    private static void SetBoolValue(string key, bool value) {
        SetInvValue(key, value ? 1 : 0);
    }

	public static bool MusicOn {
        get { return GetBoolValue(musicOnKey, true); }
        set { SetBoolValue(musicOnKey, value); }
    }

    public static bool SfxOn {
        get { return GetBoolValue(sfxOnKey, true); }
        set { SetBoolValue(sfxOnKey, value); }
    }

    /// <summary>
    /// LocalNotificationManager.notificationIsOn reads and writes through this property.
    /// </summary>
    public static bool NotificationsOn {
        get { return GetBoolValue(notificationsOnKey, true); }
        set { SetBoolValue(notificationsOnKey, value); }
    }

    public static bool SagaIntroMovieShown {
        get { return GetBoolValue(sagaIntroMovie, false); }
        set { SetBoolValue(sagaIntroMovie, value); }
    }

    /// <summary>
    /// For the Customize Name Dialog tutorial, to make it only show once when the player changes the name
    /// </summary>
    public static bool UserNameChanged {
        get { return GetBoolValue(userNameChanged, false); }
        set { SetBoolValue(userNameChanged, value); }
    }

    public static string AnnouncementsSeen {
        get { return GetStringValue(announcementsSeen, string.Empty); }
        set { SetStringValue(announcementsSeen, value); }
    }

    public static bool ShowStarterPackIcon{
        get { return GetBoolValue(showStarterPackIcon, true); }
        set { SetBoolValue(showStarterPackIcon, value); }
    }
    public static bool ShowStarterPackDetails {
        get { return GetBoolValue(showStarterPackDetails, true); }
        set { SetBoolValue(showStarterPackDetails, value); }
    }
    public static bool SpeedUpEnabled {
        get { return GetBoolValue(speedUpEnabled, false); }
        set { SetBoolValue(speedUpEnabled, value); }
    }
    public static bool ShowDailyDealNotification {
        get { return GetBoolValue(showDailyDealNotification, false); }
        set { SetBoolValue(showDailyDealNotification, value); }
    }
    public static string LastDailyDeals{
        get { return GetStringValue(lastDailyDeals, string.Empty); }
        set { SetStringValue(lastDailyDeals, value); }
    }

    #endregion
}
