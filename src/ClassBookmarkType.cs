/// <summary>
/// Class bookmark kinds; Invalid is -1, then AGENCY through NEUTRALS take 0 to 4.
/// </summary>
public enum ClassBookmarkType
{
    Invalid = -1,
    AGENCY,
    UNIT,
    THE_CULT,
    CHURCH,
    NEUTRALS
}
