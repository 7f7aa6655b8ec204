/*
 * Game modes; NONE is -1, so TUTORIAL takes 0 and VSBOT 3.
 */
using UnityEngine;

public enum CardGameType
{
    NONE = -1,
    TUTORIAL,
    SYMMETRICAL,
    MULTIPLAYER,
    VSBOT,
}
