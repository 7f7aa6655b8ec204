using UnityEngine;

/// <summary>
/// Base of the data assets that carry a numeric id (cards, abilities, states).
/// </summary>
public class MultiAssetRoot : ScriptableObject
{
	public const int INVALID_ID = -1;

	public int id = INVALID_ID;
}
