using System;

[Serializable]
public enum ChooseType // (used by Arc1 for Prime Minister)
{
	/// <summary>
	/// A zeroed field means RANDOM selection.
	/// </summary>
	NONE = -1,
	RANDOM = 0,
	MANUAL = 1,
	ALL = 2
}
