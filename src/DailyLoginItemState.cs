using UnityEngine;

public enum DailyLoginItemState
{
    CURRENT = 0, // show tutorial hand on this
    TAKEN = 1, // allready taken
    /// <summary>
    /// The values are out of order (NOT_TAKEN is 3), so compare by name and never by rank.
    /// </summary>
    NOT_TAKEN = 3, // not taken, date is blue
    MISSED = 2 // missed, previous days / days in the past that were not taken
}
