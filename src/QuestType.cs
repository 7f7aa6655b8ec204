/// <summary>
/// Two quest kinds; SPECIAL is zero and so the default.
/// </summary>
public enum QuestType
{
	SPECIAL,
	DAILY
}
