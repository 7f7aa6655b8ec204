/*
 * Serializable sides; OTHER and CURRENT take 4 and 5 implicitly after PLAYER_SYM2.
 */
using System;

[Serializable]
public enum SideType : int {
    NONE = -1,
	PLAYER = 0,
	ENEMY_AI = 1,
	PLAYER_SYM1 = 2,
	PLAYER_SYM2 = 3,
	OTHER,
	CURRENT,
	PLAYER_VSB = 6,
	BOT_VSB = 7,
	BOTH = 100,
	PLAYER_TUT = 200,
	BOT_TUT = 201
}
