/// <summary>
/// NONE is -1, so NOT_SEEN is zero and the default.
/// </summary>
public enum TutorialMenuStepStatusEnum
{
    NONE = -1,
    NOT_SEEN,
    ACTIVE,
    SEEN
}
