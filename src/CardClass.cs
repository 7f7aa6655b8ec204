/*
 * Serializable card factions numbered 0 to 4, with NEUTRALS at 3 and UNIT last.
 */
using System;

[Serializable]
public enum CardClass
{
	GUARDIANS = 0,
	CYBORGS = 1,
	ALIEN_ALLIANCE = 2,
	NEUTRALS = 3,
	UNIT = 4
}
