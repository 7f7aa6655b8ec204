/// <summary>
/// Six quest statuses numbered from zero; NOT_STARTED is the default value.
/// </summary>
public enum QuestStatus
{
	NOT_STARTED,
	IN_PROGRESS,
	COMPLETED,
	CLAIMED,
	FAILED,
	SKIPPED
}
