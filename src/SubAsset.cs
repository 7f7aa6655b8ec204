/*
 * Abstract ScriptableObject whose subclasses copy values from another SubAsset, reporting a bool.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class SubAsset : ScriptableObject
{
	public abstract bool CopyValues(SubAsset other);
}
