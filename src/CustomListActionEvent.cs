using System;
using UnityEngine.Events;

/// <summary>
/// A list's scroll event; the argument is the scroll direction (-1 or 1).
/// </summary>
[Serializable]
public class CustomListActionEvent : UnityEvent<float>
{
}
