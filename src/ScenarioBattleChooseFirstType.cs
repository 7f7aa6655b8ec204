/// <summary>
/// NONE is -1, so RANDOM is zero and the default value.
/// </summary>
public enum ScenarioBattleChooseFirstType
{
	NONE = -1,
	RANDOM,
	PLAYER_IS_FIRST,
	PLAYER_IS_SECOND
}
