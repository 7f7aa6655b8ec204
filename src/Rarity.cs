/*
 * Serializable rarity codes 1 to 6; NONE is -1 and no member is zero.
 */
using System;

[Serializable]
public enum Rarity : int {
	NONE = -1,
	COMMON = 1,
	RARE = 2,
	EPIC = 3,
	LEGENDARY = 4,
	NO_GEM = 5,
	HERO = 6
}
