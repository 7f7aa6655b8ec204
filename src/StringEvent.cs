/*
 * A UnityEvent that passes one string to its listeners.
 */
using System;
using UnityEngine.Events;

/// <summary>
/// Needed so Unity serializes fields of this event type.
/// </summary>
[Serializable]
public class StringEvent : UnityEvent<string>
{
}
