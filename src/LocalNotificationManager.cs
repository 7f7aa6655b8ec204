using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the in-game list of planned reminders, timed by the injected clock, and hands them to the
/// OS notifier only when the app is paused. While the game runs, entries are dropped or advanced
/// just before they are due instead of being shown.
/// </summary>
public class LocalNotificationManager : MonoBehaviour
{
#region public_enums

    public delegate double GetTimeFunction();

#endregion

#region properties

    public static bool notificationIsOn
    {
        get { return LocalSettings.NotificationsOn; }
        set { LocalSettings.NotificationsOn = value; }
    }

    /// <summary>
    /// Logs an error when no enabled component exists but still returns null, so callers must check
    /// InstanceExists or handle null.
    /// </summary>
    public static LocalNotificationManager Instance
    {
        get {
            if (s_instance == null) {
                Debug.LogError("LocalNotificationManager not attached as an object component!");
            }
            return s_instance;
        }
    }

    public static bool InstanceExists
    {
        get { return s_instance != null; }
    }

    /// <summary>
    /// Gets the name of the notifications save filename.
    /// </summary>
    /// <value>The name of the notifications save filename.</value>
    private string notificationsSaveFileName {
        get {
            // The constant already starts with "/", so it is concatenated rather than
            // path-combined.
            return Application.persistentDataPath + NOTIFICATIONS_SAVE_FILENAME;
        }
    }

#endregion

#region public_methods

    /// <summary>
    /// Sets notifications save version. This function avoid loading old caches.
    /// </summary>
    /// <param name="version">Version.</param>
    public void SetNotificationSaveVersion(int version)
    {
        // Caches saved under another version are ignored on load; set this before Init, which is
        // where loading happens.
        notificationSaveVersion = version;
    }

#endregion

#region unity_methods

    private void Awake()
    {
        s_instance = this;
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    /// <summary>
    /// Enabling and disabling re-point the singleton, so a disabled component makes Instance null.
    /// </summary>
    private void OnEnable()
    {
        s_instance = this;
    }

    private void OnDisable()
    {
        s_instance = null;
    }

#endregion

    public void SetTimeFunction(GetTimeFunction utcTime)
    {
        UtcTime = utcTime;
    }

#region public_methods

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init()
    {
        // Every scheduling and pause call reads this clock, so it must be injected with
        // SetTimeFunction first; otherwise the instance unregisters itself.
        if (UtcTime == null) {
			Debug.LogError(" Get time function should be set BEFORE starting the script.");
			s_instance = null;
            return;
        }

		LoadNotificationsList();

        m_notificationSystem = new LocalNotificationSystem_Android();
        if (m_notificationSystem != null)
        {
            m_notificationSystem.Init();
        }

        // This cancels OS-side notifications and also empties the list just loaded, in memory
        // only; the save file is rewritten on the next change.
        CancelAllNotifications();
    }

    private void Update()
    {
        UpdateNotificationsList();
    }

    /// <summary>
    /// Schedules a notification given the period of time in seconds
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="idEmiterObject">Id emiter object.</param>
    /// <param name="time">Time.</param>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="isRepeating">If set to <c>true</c> is repeating.</param>
    /// <param name="repeatingInterval">Repeating interval.</param>
    /// <param name="hasSound">If set to <c>true</c> has sound.</param>
    public void ScheduleLocalNotification(int channel, string idEmiterObject, double time, string title, string message, bool isRepeating = false, ELocalNotificationRepeatInterval repeatingInterval = ELocalNotificationRepeatInterval.MINUTE, bool hasSound = true)
    {
        // remove the previous notification on the same channel
        for (int i = 0; i < m_notificationsList.Count; i++) {
            // At most one entry exists per channel, so stopping at the first match is enough.
            if (m_notificationsList[i].channel == channel) {
                m_notificationsList.RemoveAt(i);
                break;
            }
        }

        NotificationData notificationData = new NotificationData();
        notificationData.channel = channel;
        // Absolute time on the injected clock: clock 1000 and time 3600 give timeToShow 4600.
        notificationData.timeToShow = (UtcTime() + time);
        notificationData.title = title;
        notificationData.messgae = message;
        notificationData.isRepeating = isRepeating;
        notificationData.repeatingInterval = repeatingInterval;
        notificationData.hasSound = hasSound;
        notificationData.idEmiterObject = idEmiterObject;
        // Any value <= 0 means not paused; pausing stores the clock value, so the clock must
        // return positive times.
        notificationData.pauseTime = -1.0f;

        // save notification on list
        m_notificationsList.Add(notificationData);

        // save all available notifications
        SaveNotificationsList();
    }

    /// <summary>
    /// Cancels the scheduled notification.
    /// </summary>
    /// <param name="channel">Channel.</param>
    public void CancelScheduledNotification(int channel)
    {
        for (int i = 0; i < m_notificationsList.Count; i++) {
            if (m_notificationsList[i].channel == channel) {
                m_notificationsList.RemoveAt(i);
                SaveNotificationsList();
                break;
            }
        }
    }

    /// <summary>
    /// Pauses a schedule notification.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="shouldSave">If set to <c>true</c> should save.</param>
    /// <returns><c>true</c>, if schedule notification was paused, <c>false</c> otherwise.</returns>
    public bool PauseScheduleNotification(int channel, bool shouldSave)
    {
        bool bRetVal = false;
        for (int i = 0; i < m_notificationsList.Count; i++) {
            if (m_notificationsList[i].channel == channel) {
                if (m_notificationsList[i].pauseTime <= 0.0f) {
                    m_notificationsList[i].pauseTime = UtcTime();
                    bRetVal = true;
                    Debug.Log("LocalNotificationManager.PauseScheduleNotification: channel=" + channel);
                } else {
                    Debug.Log("PauseScheduleNotification(2): channel=" + channel + " was already paused");
                }
            }
        }

        if ((bRetVal) && (shouldSave)) {
            SaveNotificationsList();
        }

        // True only when something was paused and saving was left to the caller, so bulk callers
        // can save once.
        return bRetVal && !shouldSave;
    }

    /// <summary>
    /// Pauses a schedule notification.
    /// </summary>
    /// <param name="idEmiterObject">Id emiter object.</param>
    public void PauseScheduleNotification(string idEmiterObject)
    {
        bool save = false;
        for (int i = 0; i < m_notificationsList.Count; i++)
        {
            // An empty id matches every entry, pausing all notifications.
            if ((idEmiterObject.Length <= 0) || (m_notificationsList[i].idEmiterObject == idEmiterObject))
            {
                save |= PauseScheduleNotification(m_notificationsList[i].channel, false);
            }
        }
        if (save)
        {
            SaveNotificationsList();
        }
    }

    /// <summary>
    /// Unpauses a schedule notification.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="shouldSave">If set to <c>true</c> should save.</param>
    /// <returns><c>true</c>, if schedule notification was unpaused, <c>false</c> otherwise.</returns>
    public bool UnpauseScheduleNotification(int channel, bool shouldSave)
    {
        bool bRetVal = false;
        for (int i = 0; i < m_notificationsList.Count; i++)
        {
            if (m_notificationsList[i].channel == channel)
            {
                if (m_notificationsList[i].pauseTime > 0.0f)
                {
                    // Shift the due time by the paused span: paused at 1000, resumed at 1300,
                    // timeToShow 5000 becomes 5300.
                    double deltaTime = UtcTime() - m_notificationsList[i].pauseTime;
                    m_notificationsList[i].timeToShow += deltaTime;
                    m_notificationsList[i].pauseTime = -1.0f;
                    bRetVal = true;
                    Debug.Log("LocalNotificationManager.UnpauseScheduleNotification: channel=" + channel + " delay=" + deltaTime);
                }
            }
        }

        if ((bRetVal) && (shouldSave))
        {
            SaveNotificationsList();
        }

        // Same contract as pausing: true only when changed and the save was deferred.
        return bRetVal && !shouldSave;
    }

    /// <summary>
    /// Unpauses a schedule notification.
    /// </summary>
    /// <param name="idEmiterObject">Id emiter object.</param>
    public void UnpauseScheduleNotification(string idEmiterObject)
    {
        bool save = false;
        for (int i = 0; i < m_notificationsList.Count; i++)
        {
            // Exact match only; an empty id matches only entries whose id is empty.
            if (m_notificationsList[i].idEmiterObject == idEmiterObject)
            {
                save |= UnpauseScheduleNotification(m_notificationsList[i].channel, false);
            }
        }
        if (save)
        {
            SaveNotificationsList();
        }
    }

    /// <summary>
    /// Cancels all scheduled notifications.
    /// </summary>
    public void CancelAllScheduledNotifications()
    {
        m_notificationsList.Clear();
        SaveNotificationsList();
    }

#endregion

#region private_methods

    /// <summary>
    /// Sends the notification.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="time">Time.</param>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="isRepeating">If set to <c>true</c> is repeating.</param>
    /// <param name="repeatingInterval">Repeating interval.</param>
    /// <param name="hasSound">If set to <c>true</c> has sound.</param>
    private void SendNotification(int channel, double time, string title, string message, bool isRepeating, 
                                    ELocalNotificationRepeatInterval repeatingInterval = ELocalNotificationRepeatInterval.MINUTE, bool hasSound = true)
    {
        if (m_notificationSystem == null)
        {
            return;
        }

        m_notificationSystem.ScheduleLocalNotification(channel, time, title, message, isRepeating, repeatingInterval, hasSound);
    }

    /// <summary>
    /// Cancels the notifications.
    /// </summary>
    private void CancelAllNotifications()
    {
        // stop all notifications
        if (m_notificationSystem == null)
        {
            return;
        }
        m_notificationSystem.CancelAllScheduledNotifications();
        m_notificationsList.Clear();
    }

    /// <summary>
    /// Updates the notifications list.
    /// </summary>
    private void UpdateNotificationsList()
    {
        bool save = false;
        // Walk backwards so RemoveAt does not skip the following entry.
        for (int i = m_notificationsList.Count - 1; i >= 0; i--)
        {
            // Entries are handled timeRemoveAlarmBeforeTrigger seconds early (5 by default), so
            // the in-game list drops them just before they would fire.
            if (UtcTime() >= (m_notificationsList[i].timeToShow - timeRemoveAlarmBeforeTrigger))
            {
                // A repeating entry moves forward one interval per frame; several overdue
                // intervals are caught up over successive frames.
                if (m_notificationsList[i].isRepeating)
                    m_notificationsList[i].timeToShow += GetTimeFromRepeatingInterval(m_notificationsList[i].repeatingInterval);
                else
                    m_notificationsList.RemoveAt(i);

                save = true;
            }
        }

        if (save) {
            SaveNotificationsList();
        }
    }

    /// <summary>
    /// Saves the notifications list.
    /// </summary>
    private void SaveNotificationsList()
    {
        NotificationsCache w_cache = new NotificationsCache();
        w_cache.version = notificationSaveVersion;
        // The whole list is written each time; the version stamp lets a later load reject it.
        w_cache.notificationsList = m_notificationsList;

        File.WriteAllText(notificationsSaveFileName, JsonUtility.ToJson(w_cache));
    }

    /// <summary>
    /// Loads the notifications list.
    /// </summary>
    private void LoadNotificationsList()
    {
        if (File.Exists(notificationsSaveFileName)) {
            // The list is emptied as soon as the file exists, so an unreadable file or a version
            // mismatch leaves it empty; without a file the list is left untouched.
            m_notificationsList.Clear();

            NotificationsCache w_cache = null;
            try {
                w_cache = JsonUtility.FromJson<NotificationsCache>(File.ReadAllText(notificationsSaveFileName));
            } catch (ArgumentException) {
                w_cache = null;
            }
            if (w_cache != null && w_cache.version == notificationSaveVersion && w_cache.notificationsList != null) {
                m_notificationsList = w_cache.notificationsList;
            }
        }
    }

    /// <summary>
    /// Obtains the time in seconds from the repeating interval.
    /// </summary>
    /// <returns>The number of seconds corresponding to the repeating interval.</returns>
    /// <param name="repeatInterval">Repeat interval.</param>
    public double GetTimeFromRepeatingInterval(ELocalNotificationRepeatInterval repeatInterval)
    {
        // Seconds per interval: 60, 3600, 86400, 604800. Unknown values fall back to one minute.
        // Public because the Android notifier reads it through Instance.
        switch (repeatInterval)
        {
            case ELocalNotificationRepeatInterval.MINUTE:
                return 60.0;
            case ELocalNotificationRepeatInterval.HOUR:
                return 60.0 * 60.0;
            case ELocalNotificationRepeatInterval.DAY:
                return 60.0 * 60.0 * 24.0;
            case ELocalNotificationRepeatInterval.WEEK:
                return 60.0 * 60.0 * 24.0 * 7.0;
            default:
                Debug.LogError("LocalNotificationManager - repeatInterval " + repeatInterval + " is not treated!");
                return 60.0;
        }
    }

    #endregion

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
    public void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background: rebuild the OS-side schedule from scratch.
        if (pauseStatus) {
            // This also clears the in-memory list without saving, so the loop below sends only
            // entries present after ScheduleAllNotifications.
            CancelAllNotifications();
            LocalNotidicationManager_Specific.Instance.ScheduleAllNotifications();

            for (int i = 0; i < m_notificationsList.Count; i++) {
                // Paused entries are not handed to the OS.
                if (m_notificationsList[i].pauseTime > 0.0f)
                {
                    continue;
                }
                // Only the remaining span on the injected clock matters; it is applied to the
                // local wall clock, truncated to whole seconds.
                DateTime fireDate = DateTime.Now + new TimeSpan(0, 0, (int)(m_notificationsList[i].timeToShow - UtcTime()));
                // Shift into waking hours keeping the minutes: 03:40 becomes 09:40; 23:15 gains 24
                // - 23 + 9 = 10 hours and becomes 09:15 the next day.
                if(fireDate.Hour < WAKING_HOUR)
                {
                    fireDate = fireDate.AddHours(WAKING_HOUR - fireDate.Hour);
                }
                else if(fireDate.Hour >= SLEEPING_HOUR)
                {
                    fireDate = fireDate.AddHours(MIDNIGHT - fireDate.Hour + WAKING_HOUR);
                }
                
                SendNotification(m_notificationsList[i].channel,
                                (fireDate - DateTime.Now).TotalSeconds,
                                                       m_notificationsList[i].title,
                                                       m_notificationsList[i].messgae,
                                                       m_notificationsList[i].isRepeating,
                                                       m_notificationsList[i].repeatingInterval,
                                                       m_notificationsList[i].hasSound);
            }
        } else {
            // On resume the OS-side schedule is cancelled and the in-memory list emptied; the save
            // file is not rewritten here.
            CancelAllNotifications();
        }
    }

    public int GetNotificationListCount()
    {
        return m_notificationsList.Count;
    }

    public NotificationData GetNotificationData(int index)
    {
        return m_notificationsList[index];
    }
    
    #region public_variables
    /// <summary>
    /// Tooltips with how many seconds before the alarm will trigger we cancel it, if we are in the game
    /// </summary>
    [Tooltip("with how many seconds before the alarm will trigger we cancel it, if we are in the game")]
    public float timeRemoveAlarmBeforeTrigger = 5.0f;
    #endregion

    #region private_variables

    /// <summary>
    /// The m_s instance.
    /// </summary>
    static LocalNotificationManager s_instance = null;

    /// <summary>
    /// The time to send will be used as utc()+d to see if the alarm should trigger;
    /// the notifications are triggered only when the app is closed so we need separate times for the notifications set when the app is opened and when is closed
    /// </summary>
    private GetTimeFunction UtcTime;

    private const string NOTIFICATIONS_SAVE_FILENAME = "/local_notifications.dat";

    /// <summary>
    /// The platform notification system.
    /// </summary>
    private LocalNotificationSystem m_notificationSystem;

    /// <summary>
    /// The m_notifications list.
    /// </summary>
    List<NotificationData> m_notificationsList = new List<NotificationData>();

    /// <summary>
    /// Protection for notification save cache.
    /// </summary>
    private int notificationSaveVersion = 0;

    #endregion
    /// <summary>
    /// Data structure for the notifications data
    /// </summary>
    [System.Serializable]
    public class NotificationData
    {
        /// <summary>
        /// Channel of the notification. Scheduling on an existing channel replaces the previous notification
        /// </summary>
        public int channel;
        /// <summary>
        /// Holds the time, given by the time function, when this notification must show
        /// </summary>
        public double timeToShow;
        /// <summary>
        /// Title of the notification
        /// </summary>
        public string title;
        /// <summary>
        /// Message of the notification
        /// </summary>
        public string messgae;
        /// <summary>
        /// Id of the object that generates the notification (used for saving)
        /// </summary>
        public string idEmiterObject;
        /// <summary>
        /// The time when the notification was paused
        /// </summary>
        public double pauseTime;
        /// <summary>
        /// A flag which shows if the notification should be repeated
        /// </summary>
        public bool isRepeating;
        /// <summary>
        /// The interval for repeating a notification
        /// </summary>
        public ELocalNotificationRepeatInterval repeatingInterval;
        /// <summary>
        /// A flag which shows if the notification has sound
        /// </summary>
        public bool hasSound;
    }

    /// <summary>
    /// Notification save cache.
    /// </summary>
    [Serializable]
    public class NotificationsCache {

        /// <summary>
        /// Version of the save cache.
        /// </summary>
        public int version;

        /// <summary>
        /// The notifications list.
        /// </summary>
        public List<NotificationData> notificationsList;
    }

    /// <summary>
    /// Notifications are kept within 09:00 to 21:59 local time.
    /// </summary>
    private const int WAKING_HOUR = 9;
    private const int SLEEPING_HOUR = 22;
    private const int MIDNIGHT = 24;
}
