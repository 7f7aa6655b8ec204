/// <summary>
/// Slot kinds coded 1 to 4; zero, the default, names no member.
/// </summary>
public enum SlotType
{
	CREATE_DECK = 1,
	USER_DECK,
	EMPTY,
	USER_DEFAULT
}
