using UnityEngine;
using MelmeVio;

/// <summary>
/// The game's own part of the local notifications, beside the LocalNotificationManager: it starts
/// the manager on the game clock, and when the game goes to the background the manager asks it for
/// the notifications the game state calls for (an energy bar that refills while away).
/// </summary>
[RequireComponent(typeof(LocalNotificationManager))]
public class LocalNotidicationManager_Specific : MonoBehaviour
{
    public const int CHANNEL_ENERGY_FULL = 1;

    static LocalNotidicationManager_Specific ms_instance = null;

    public static LocalNotidicationManager_Specific Instance
    {
        get { return ms_instance; }
    }

    [Tooltip("Localized text ids of the notification sent when the energy bar is full again")]
    public string energyFullTitleId = "notification_energy_full_title";
    public string energyFullMessageId = "notification_energy_full_message";

    void Awake()
    {
        ms_instance = this;
    }

    void OnDestroy()
    {
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    void Start()
    {
        LocalNotificationManager manager = GetComponent<LocalNotificationManager>();
        manager.SetTimeFunction(() => TimeManager.UtcTime);
        manager.Init();
    }

    /// <summary>
    /// Nothing is scheduled while notifications are switched off in the options.
    /// </summary>
    public void ScheduleAllNotifications()
    {
        if (!LocalNotificationManager.notificationIsOn)
        {
            return;
        }

        UserEnergyManager energy = UserEnergyManager.Instance;
        if (energy != null && !energy.HasFullEnergy && !energy.HasUnlimitedEnergy)
        {
            LocalNotificationManager.Instance.ScheduleLocalNotification(CHANNEL_ENERGY_FULL, "energy", energy.GetTimeToFullEnergy.TotalSeconds,
                GetText(energyFullTitleId), GetText(energyFullMessageId));
        }
    }

    string GetText(string textId)
    {
        return LocalizedTextsManager.Instance != null ? LocalizedTextsManager.Instance.GetLocalizedText(textId) : textId;
    }
}
