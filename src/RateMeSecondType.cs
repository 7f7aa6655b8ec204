/// <summary>
/// Two choices; RATE_ME is zero and so the default.
/// </summary>
public enum RateMeSecondType
{
    RATE_ME,
    GIVE_FEEDBACK
}
