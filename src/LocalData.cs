using System.Collections.Generic;

/// <summary>
/// Serializable key/value storage for the local settings.
/// </summary>
[System.Serializable]
public class LocalData
{
    /// <summary>
    /// Pairs are kept in a list because JsonUtility does not serialize dictionaries.
    /// </summary>
    public List<KeyValue> data = new List<KeyValue>();

    [System.Serializable]
    public class KeyValue
    {
        public string key;
        public string value;
    }
}
