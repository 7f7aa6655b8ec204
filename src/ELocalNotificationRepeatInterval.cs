/*
 * Repeat intervals for local notifications, numbered 1 (MINUTE) to 4 (WEEK).
 */
using UnityEngine;

public enum ELocalNotificationRepeatInterval
{
 MINUTE = 1,
 HOUR = 2,
 DAY = 3,
 WEEK = 4
}
