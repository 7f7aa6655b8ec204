/*
 * Serializable trigger points for actions, from NEVER (-1) through ENTER_LOCATION (9).
 */
using System;

[Serializable]
public enum ActionPoint // when to invoke action
{
    NEVER = -1,
    ALWAYS = 0,
    START_TURN = 1,
    END_TURN = 2,
    DRAW_CARD = 3,
    TAKE_DAMAGE = 4,
    WHEN_DESTROYED = 5,
    ENTER_INGAME = 6,
    INSTANT = 7,
    SUMMON = 8,
    ENTER_LOCATION = 9
}
