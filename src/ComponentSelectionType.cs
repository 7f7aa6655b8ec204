/*
 * Selection states numbered 1 to 4, so a default 0 names none.
 */
using UnityEngine;

public enum ComponentSelectionType
{
    IDLE = 1,
    SELECTED,
    LOCKED_IDLE,
    LOCKED_SELECTED
}
