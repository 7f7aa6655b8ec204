using UnityEngine;

public enum DataRequestIdEnum // every unique API request 'channel' must be here
{
    /// <summary>
    /// Values come from order, so insert only at the end.
    /// </summary>
    insertUnique,
    selectSimple,
    ccc
}
