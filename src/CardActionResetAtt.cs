/*
 * Card action that describes resetting a chosen attribute on the selected targets, with modType
 * defaulting to RESET. Equality adds these two fields to the target-selection ones, the nature is
 * reported as HEALER, and it counts as raising a stat in the same way as the modify action.
 */
using System;
using UnityEngine;

[Serializable]
public class CardActionResetAtt : CardActionTargetSelection
{
	[TextDescrParam]
	public AttType targetAttribute;

	[TextDescrParam]
	public ModificationType modType = ModificationType.RESET;

	public CardActionResetAtt()
	{
	}

	public override bool Equals(CardAction otherCardAction)
	{
		if (!base.Equals(otherCardAction))
		{
			return false;
		}
		CardActionResetAtt cardActionResetAtt = otherCardAction as CardActionResetAtt;
		if (cardActionResetAtt == null)
		{
			return false;
		}
		if (this.targetAttribute != cardActionResetAtt.targetAttribute)
		{
			return false;
		}
		if (this.modType != cardActionResetAtt.modType)
		{
			return false;
		}
		return true;
	}

	public override ActionNature GetNature(CardInstance cardInst)
	{
		return ActionNature.HEALER;
	}

	/// <summary>
	/// Matches att, ALL or RANDOM, and only when targeting the current side or both sides.
	/// </summary>
	public override bool HasIncreaseStatAction(AttType att)
	{
		return (this.targetAttribute == att || this.targetAttribute == AttType.ALL || this.targetAttribute == AttType.RANDOM) && (this.targetSide == SideType.CURRENT || this.targetSide == SideType.BOTH);
	}
}
