using System;

[Serializable]
public enum GameStatType
{
	NONE = -1,
	/// <summary>
	/// NONE is -1, so a zeroed field reads as ALLY_COUNT_NOW.
	/// </summary>
	ALLY_COUNT_NOW = 0, // total Allies (can be more than two)
	ALLY_SPAWNED_THIS_TURN = 1,
}
