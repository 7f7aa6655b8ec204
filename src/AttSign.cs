using System;

[Serializable]
public enum AttSign // helper - so gain/take damage action triggers different action event
{
	/// <summary>
	/// NONE sits at -1 so the zero default reads as POSITIVE.
	/// </summary>
	NONE = -1,
	POSITIVE = 0,
	NEGATIVE = 1,
}
