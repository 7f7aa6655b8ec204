/*
 * Serializable durations; NONE is -1, so END_GAME is zero and the default.
 */
using System;

[Serializable]
public enum TimeScope
{
    NONE = -1,
    END_GAME,
    END_TURN,
    WHILE_CARD_INGAME,
    END_GAME_BY_LOCATION
}
