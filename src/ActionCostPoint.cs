using System;

[Serializable]
public enum ActionCostPoint // when the attack has to cost mana
{
	/// <summary>
	/// Explicit values matter once a serialized asset stores them, so renumbering would silently
	/// remap saved data.
	/// </summary>
	NONE = -1,
	ATTACK = 100,
}
