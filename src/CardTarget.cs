using System;

[Serializable]
public enum CardTarget // used for action eligible targets
{
	NONE = -1,
	CHARACTER = 0, // all heroes
	/// <summary>
	/// Each scope note says which sides a target may be picked from.
	/// </summary>
	INGAME = 1, // all, player's only, both
	INGAME_ACTIVE = 2, // all, player's only, both
	/// <summary>
	/// Per its note, INGAME_PASSIVE is meant only for a source target.
	/// </summary>
	INGAME_PASSIVE = 3, // used only in sourceTarget
	HAND = 4, // player's only / bot's only
	SIDE = 5,
	ALL_ACTIVE = 6,
	CURRENT_ENTITY = 7, // the entity that calls the action (currently only used in NamedBuffAction and ChangeAttrAction)
	HAND_ACTIVE = 8, // player's only / bot's only
	/// <summary>
	/// Unlike HAND_ACTIVE, this one covers both sides at once.
	/// </summary>
	INGAME_HAND_ACTIVE = 9, // both player's and bot's
	ALLY = 10, // where a played card goes: its own side
	ENEMY = 11, // where a played card goes: the other side
}
