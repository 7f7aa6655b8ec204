/*
 * A UnityEvent with one int argument that the inspector can serialize.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class IntEvent : UnityEvent<int>
{
}
