/*
 * Serializable states coded 1 to 3; NONE is -1, and zero names no member.
 */
using System;

[Serializable]
public enum ScenarioState : int {
    NONE = -1,
    LOCKED = 1,
    UNLOCKED = 2,
    WON = 3
}
