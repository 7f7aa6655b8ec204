/*
 * Serializable value spec made of a value type, a direct value, a source side, attribute and rate
 * (default 1), and a stat id with a subtype; Equals compares all seven fields and needs a non-null
 * argument.
 */
using System;

[Serializable]
public class ValueData
{
	public ValueType valueType;

	public int value;

	[LimitSideType(new SideType[]
	{
		SideType.CURRENT,
		SideType.OTHER
	})]
	public SideType sourceSide = SideType.CURRENT;

	public AttType sourceAttribute = AttType.NONE;

	public int sourceRate = 1;

	public GameStatType statId = GameStatType.NONE;

	public CardSubType statSubType = CardSubType.NONE;

	public ValueData()
	{
	}

	public bool Equals(ValueData other)
	{
		return this.valueType == other.valueType && this.value == other.value && this.sourceSide == other.sourceSide && this.sourceAttribute == other.sourceAttribute && this.sourceRate == other.sourceRate && this.statId == other.statId && this.statSubType == other.statSubType;
	}
}
