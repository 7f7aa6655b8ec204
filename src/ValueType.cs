/*
 * Serializable value sources; NONE is -1, so DIRECT is zero and the default.
 */
using System;

[Serializable]
public enum ValueType
{
    NONE = -1,
    DIRECT,
    FROM_STAT,
    CONVERT_ATT
}
