using System;

/// <summary>
/// An enum whose members are strings set in the data, so new members need no code change.
/// AssetValuesOverride reads and writes m_value directly.
/// </summary>
[Serializable]
public class DynamicEnumBase
{
    public string m_value = string.Empty;

    public string Value { get { return m_value; } }

    public bool IsNone { get { return string.IsNullOrEmpty(m_value); } }

    public override string ToString()
    {
        return m_value;
    }
}
