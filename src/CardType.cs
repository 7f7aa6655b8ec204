using System;

[Serializable]
public enum CardType // type, excluding Unit, assigned to each card; determines base behavior such as what will be done upon being played 
{
	/// <summary>
	/// NONE is -1, so a zeroed field reads as ACTION.
	/// </summary>
	NONE = -1,
	ACTION = 0,
	ENCOUNTER = 1,
	ALLY = 2,
	LOCATION = 3,
	ABILITY = 4
}
