/// <summary>
/// NONE is -1, so HOST is zero and the default of an unset field.
/// </summary>
public enum MultiplayerGameType
{
    NONE = -1,
    HOST,
    JOIN
}
