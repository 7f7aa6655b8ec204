/*
 * Serializable description of a game stat to evaluate: which stat, which side (default CURRENT)
 * and an optional subtype filter, with field-by-field equality.
 */
using System;

[Serializable]
public class GameStat
{
	public GameStatType statId = GameStatType.NONE;

	[LimitSideType(new SideType[]
	{
		SideType.CURRENT,
		SideType.OTHER
	})]
	public SideType sideTarget = SideType.CURRENT;

	public CardSubType selectSubType = CardSubType.NONE;

	public GameStat()
	{
	}

	public bool Equals(GameStat other)
	{
		return this.statId == other.statId && this.sideTarget == other.sideTarget && this.selectSubType == other.selectSubType;
	}
}
