/*
 * Card action that adds a cost point, an attribute type and an amount (default 1) to the inherited
 * target selection; it defines equality over those fields and reports a neutral nature.
 */
using System;
using UnityEngine;

[Serializable]
public class CardActionModCost : CardActionTargetSelection
{
	public ActionCostPoint actionCostPoint;

	public AttType attType;

	public int value = 1;

	public CardActionModCost()
	{
	}

	public override bool Equals(CardAction otherCardAction)
	{
		if (!base.Equals(otherCardAction))
		{
			return false;
		}
		CardActionModCost cardActionModCost = otherCardAction as CardActionModCost;
		if (cardActionModCost == null)
		{
			return false;
		}
		// These fields are compared one at a time, only after the base target-selection fields
		// have matched.
		if (this.actionCostPoint != cardActionModCost.actionCostPoint)
		{
			return false;
		}
		if (this.attType != cardActionModCost.attType)
		{
			return false;
		}
		if (this.value != cardActionModCost.value)
		{
			return false;
		}
		return true;
	}

	public override ActionNature GetNature(CardInstance cardInst)
	{
		return ActionNature.NEUTRAL;
	}
}
