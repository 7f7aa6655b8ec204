/// <summary>
/// Reward kinds coded 1 to 7; NONE is -1, and zero names no member.
/// </summary>
public enum RewardType {
	NONE = -1,
	CARD = 1,
	ABILITY = 2,
	PRODUCT = 3,
	SCENARIO = 4,
	SCENARIO_BATTLE = 5,
	DECK = 6,
	XP = 7
}
