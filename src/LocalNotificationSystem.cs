using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base notifier: records scheduled channel ids so a cancel-all can reach every id scheduled
/// through this object. Init and cancel do nothing here.
/// </summary>
public class LocalNotificationSystem
{
#region protected_variables

    // contains all ids for saved notifications
    protected List<int> notificationIds = new List<int>();

    #endregion

    public virtual void Init()
    {
    }
    public virtual void ScheduleLocalNotification(int channel, double time, string title, string message,
            bool isRepeating, ELocalNotificationRepeatInterval repeatingInterval, bool hasSound)
    {
        // Ids are never removed, so every later cancel-all cancels them again.
        if (!notificationIds.Contains(channel))
            notificationIds.Add(channel);
    }
    public virtual void CancelAllScheduledNotifications()
    {
    }
}

public class LocalNotificationSystem_Android : LocalNotificationSystem
{
    #region private_variables

    private static string fullClassName = "com.galtano.local.notification.MainActivity";
    private static string mainActivityClassName = "com.galtano.iap.IAPUnityPlayerActivity";
    private static string smallIconName = "notify_icon_small";
    private static string bigIconName = "notify_icon";

    #endregion

    /// <summary>
    /// Sent to the Java side as its int value, so these numbers are part of the call.
    /// </summary>
    public enum NotificationExecuteMode
    {
        Inexact = 0,
        Exact = 1,
        ExactAndAllowWhileIdle = 2
    }

    public LocalNotificationSystem_Android()
    {

    }

    public override void Init()
    {
        base.Init();
    }
    public override void ScheduleLocalNotification(int channel, double time, string title, string message, bool isRepeating, 
                                                    ELocalNotificationRepeatInterval repeatingInterval, bool hasSound)
    {
        base.ScheduleLocalNotification(channel, time, title, message, isRepeating, repeatingInterval, hasSound);
        if (!isRepeating)
        {
            // The delay is truncated to whole seconds here and converted to milliseconds in the
            // call.
            SendNotification(channel, (long)time, title, message, Color.white, hasSound, true, true, smallIconName, bigIconName, NotificationExecuteMode.Inexact);
        }
        else
        {
            // The repeat period comes from the manager singleton, so LocalNotificationManager must
            // exist when a repeating entry is sent.
            SendRepeatingNotification(channel, (long)time, (long)LocalNotificationManager.Instance.GetTimeFromRepeatingInterval(repeatingInterval), title, message, Color.white, hasSound, true, true, smallIconName, bigIconName);
        }
    }
    public override void CancelAllScheduledNotifications()
    {
        base.CancelAllScheduledNotifications();
        // Cancels by id every channel ever scheduled through this object.
        foreach (int id in notificationIds)
        {
            CancelNotification(id);
        }
    }

    #region private_methods

    /// <summary>
    /// Sends the (one time) notification.
    /// </summary>
    /// <param name="id">Notification id.</param>
    /// <param name="delay">Notification delay.</param>
    /// <param name="title">Notification title.</param>
    /// <param name="message">Message.</param>
    /// <param name="bgColor">Background color.</param>
    /// <param name="sound">If set to <c>true</c> sound.</param>
    /// <param name="vibrate">If set to <c>true</c> vibrate.</param>
    /// <param name="lights">If set to <c>true</c> lights.</param>
    /// <param name="smallIcon">Small icon.</param>
    /// <param name="bigIcon">Big icon.</param>
    private void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string smallIcon, string bigIcon,
        NotificationExecuteMode executeMode)
    {
        AndroidJavaClass m_java_plugin = new AndroidJavaClass(fullClassName);

        if (m_java_plugin != null)
        {
            // The message fills two text arguments. Delay goes in milliseconds: 90 s becomes
            // 90000. Color is packed as 0xRRGGBB: white gives 255*65536 + 255*256 + 255 =
            // 16777215.
            m_java_plugin.CallStatic("SetNotification", id, delay * 1000, title, message, message,
                (sound) ? 1 : 0, (vibrate) ? 1 : 0, (lights) ? 1 : 0, bigIcon, smallIcon, bgColor.r * 256 * 256 + bgColor.g * 256 + bgColor.b, (int)executeMode, mainActivityClassName);
        }
    }

    /// <summary>
    /// Sends the repeating notification.
    /// </summary>
    /// <param name="id">Notification id.</param>
    /// <param name="delay">Notification delay.</param>
    /// <param name="timeout">Repeating interval.</param>
    /// <param name="title">Notification title.</param>
    /// <param name="message">Message.</param>
    /// <param name="bgColor">Background color.</param>
    /// <param name="sound">If set to <c>true</c> sound.</param>
    /// <param name="vibrate">If set to <c>true</c> vibrate.</param>
    /// <param name="lights">If set to <c>true</c> lights.</param>
    /// <param name="smallIcon">Small icon.</param>
    /// <param name="bigIcon">Big icon.</param>
    private void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string smallIcon, string bigIcon)
    {
        AndroidJavaClass m_java_plugin = new AndroidJavaClass(fullClassName);

        if (m_java_plugin != null)
        {
            // Both the delay and the repeat period go over in milliseconds; a daily repeat sends
            // 86400000.
            m_java_plugin.CallStatic("SetRepeatingNotification", id, delay * 1000, title, message, message,
                timeout * 1000, (sound) ? 1 : 0, (vibrate) ? 1 : 0, (lights) ? 1 : 0, bigIcon, smallIcon, bgColor.r * 256 * 256 + bgColor.g * 256 + bgColor.b, mainActivityClassName);
        }
    }

    /// <summary>
    /// Cancels the notification with the specified id.
    /// </summary>
    /// <param name="id">Notification id.</param>
    private void CancelNotification(int id)
    {
        AndroidJavaClass m_java_plugin = new AndroidJavaClass(fullClassName);

        if (m_java_plugin != null)
        {
            m_java_plugin.CallStatic("CancelNotification", id);
        }
    }
    #endregion

}
