/*
 * Card action that modifies a target attribute, configured by serialized fields marked for text
 * descriptions. GetValue works out the amount in one of three ways: directly, from a game stat
 * evaluated by the owner's side logic, or by converting an attribute of the first character on a
 * side at a rate. CanPlayAction first runs the base target-selection checks. Then, for negative
 * modifications whose action point is neither TAKE_DAMAGE nor WHEN_DESTROYED, it collects every
 * target and refuses play unless each one can give up the amount. GetDescription expands an icon
 * placeholder into repeated attribute tags.
 */
using System;
using UnityEngine;

[Serializable]
public class CardActionModAtt : CardActionTargetSelection
{
	/// <summary>
	/// Placeholder that GetDescription replaces with one bracketed tag per unit of value; e.g.
	/// value 3 with targetAttribute WISDOM gives "[wisdom][wisdom][wisdom]".
	/// </summary>
	public static string VALUE_ICONS_KEY = "{ValueIcons}";

	[TextDescrParam]
	public AttType targetAttribute;

	[TextDescrParam]
	public TimeScope timeScope;

	[TextDescrParam]
	public ModificationType typeModfication;

	[TextDescrParam]
	public AttSign modSign;

	[TextDescrParam]
	public ValueType valueType;

	[TextDescrParam]
	public int value;

	[TextDescrParam]
	public GameStat valueStat;

	[TextDescrParam]
	public AttType sourceAttribute = AttType.NONE;

	[TextDescrParam]
	public int sourceRate = 1;

	public CardActionModAtt()
	{
	}

	public override bool Equals(CardAction otherCardAction)
	{
		if (!base.Equals(otherCardAction))
		{
			return false;
		}
		CardActionModAtt cardActionModAtt = otherCardAction as CardActionModAtt;
		if (cardActionModAtt == null)
		{
			return false;
		}
		// The base fields must match first; valueStat is compared by its fields through
		// GameStat.Equals, not by reference.
		return this.targetAttribute == cardActionModAtt.targetAttribute && this.timeScope == cardActionModAtt.timeScope && this.typeModfication == cardActionModAtt.typeModfication && this.modSign == cardActionModAtt.modSign && this.valueType == cardActionModAtt.valueType && this.value == cardActionModAtt.value && this.valueStat.Equals(cardActionModAtt.valueStat) && this.sourceAttribute == cardActionModAtt.sourceAttribute && this.sourceRate == cardActionModAtt.sourceRate;
	}

	/// <summary>
	/// DIRECT returns value and FROM_STAT asks the owner's side logic to evaluate valueStat.
	/// CONVERT_ATT reads sourceAttribute on the first character of the side named by
	/// valueStat.sideTarget and divides it by sourceRate with integer division, so 7 at rate 2
	/// gives 3; a sourceRate of 0 makes the division throw. A missing attribute yields 0, and any
	/// other value type asserts and falls back to value.
	/// </summary>
	public int GetValue(CardInstance cardInst)
	{
		if (this.valueType == ValueType.DIRECT)
		{
			return this.value;
		}
		if (this.valueType == ValueType.FROM_STAT)
		{
			return cardInst.sideLogic.EvalStat(cardInst, this.valueStat);
		}
		if (this.valueType == ValueType.CONVERT_ATT)
		{
			SideLogic sideLogic = cardInst.GetSideLogic(this.valueStat.sideTarget);
			CharacterInstance characterInstance = sideLogic.characters[0];
			AttributeInstance attributeInstance = characterInstance.FindAttribute(this.sourceAttribute);
			if (attributeInstance == null)
			{
				return 0;
			}
			int result = attributeInstance.Value / this.sourceRate;
			return result;
		}
		Util.Assert(false);
		return this.value;
	}

	/// <summary>
	/// Maps DEXTERITY, WISDOM and STRENGTH to their own not-enough status; every other attribute
	/// gets the generic not-enough-attributes status.
	/// </summary>
	private SideLogic.PlayCardStatus GetAttribErrorStatus(AttType attType)
	{
		switch (attType)
		{
		case AttType.DEXTERITY:
			return SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_DEXTERITY;
		case AttType.WISDOM:
			return SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_WISDOM;
		case AttType.STRENGTH:
			return SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_STRENGTH;
		default:
			return SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_ATTRIBUTES;
		}
	}

	public override SideLogic.PlayCardStatus CanPlayAction(SideLogic sidePlay, CardInstance cardOwner, SideLogic.PlayCardPurpose purpose)
	{
		SideLogic.PlayCardStatus playCardStatus = base.CanPlayAction(sidePlay, cardOwner, purpose);
		if (playCardStatus != SideLogic.PlayCardStatus.OK)
		{
			return playCardStatus;
		}
		// Only negative modifications are checked, and not at the TAKE_DAMAGE or WHEN_DESTROYED
		// action points; positive ones, and those points, pass here.
		if (this.modSign == AttSign.NEGATIVE && this.actionPoint != ActionPoint.TAKE_DAMAGE && this.actionPoint != ActionPoint.WHEN_DESTROYED)
		{
			// d is the signed amount; inside this branch modSign is always NEGATIVE, so GetValue 2
			// gives d = -2.
			float d = ((this.modSign != AttSign.NEGATIVE) ? 1f : -1f) * this.GetValue(cardOwner);
			if (this.targetAttribute == AttType.RANDOM)
			{
				// A non-ability card played as a manual attack skips the attribute check and is
				// allowed.
				if (purpose == SideLogic.PlayCardPurpose.MANUAL_ATTACK && cardOwner.asset.cardType != CardType.ABILITY)
				{
					return SideLogic.PlayCardStatus.OK;
				}
				CardActionSelection cardActionSelection = new CardActionSelection();
				// Collects every candidate with ChooseType.ALL whatever this action's own
				// chooseType is, so play is blocked if any one candidate cannot spend d; an empty
				// target list trips the assert.
				CardGameLogic.Instance.CollectTargets(cardActionSelection, this.targetSide, cardOwner, this.target, ChooseType.ALL, this.targetSubType, this.excludeCurrent);
				Util.Assert(cardActionSelection.targetCharacters.Count > 0);
				// A RANDOM target that fails reports the generic not-enough-attributes status, not
				// one for a specific attribute.
				return (!cardActionSelection.targetCharacters.TrueForAll((CharacterInstance c) => c.CanConsumeAttribute(AttType.RANDOM, d))) ? SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_ATTRIBUTES : SideLogic.PlayCardStatus.OK;
			}
			if (this.targetAttribute == AttType.STRENGTH || this.targetAttribute == AttType.DEXTERITY || this.targetAttribute == AttType.WISDOM)
			{
				if (purpose == SideLogic.PlayCardPurpose.MANUAL_ATTACK && cardOwner.asset.cardType != CardType.ABILITY)
				{
					return SideLogic.PlayCardStatus.OK;
				}
				CardActionSelection cardActionSelection2 = new CardActionSelection();
				CardGameLogic.Instance.CollectTargets(cardActionSelection2, this.targetSide, cardOwner, this.target, ChooseType.ALL, this.targetSubType, this.excludeCurrent);
				Util.Assert(cardActionSelection2.targetCharacters.Count > 0);
				// Same check for a specific core attribute; failure maps through
				// GetAttribErrorStatus, e.g. WISDOM gives CARD_ACTION_NOT_ENOUGH_WISDOM.
				return (!cardActionSelection2.targetCharacters.TrueForAll((CharacterInstance c) => c.CanConsumeAttribute(this.targetAttribute, d))) ? this.GetAttribErrorStatus(this.targetAttribute) : SideLogic.PlayCardStatus.OK;
			}
		}
		return SideLogic.PlayCardStatus.OK;
	}

	/// <summary>
	/// Any sign other than NEGATIVE counts as damaging the enemy; only NEGATIVE counts as
	/// self-damage.
	/// </summary>
	public override ActionNature GetNature(CardInstance cardInst)
	{
		if (this.modSign != AttSign.NEGATIVE)
		{
			return ActionNature.DAMAGE_ENEMY;
		}
		return ActionNature.DAMAGE_SELF;
	}

	public override string GetDescription(CardInstance cardInst)
	{
		string text = base.GetDescription(cardInst);
		// Expansion uses the raw value field, not GetValue; a value of zero or below never enters
		// the loop and removes the placeholder entirely.
		if (text.Contains(CardActionModAtt.VALUE_ICONS_KEY))
		{
			int i = this.value;
			string str = this.targetAttribute.ToString().ToLower();
			string str2 = "[" + str + "]";
			string text2 = string.Empty;
			while (i > 0)
			{
				text2 += str2;
				i--;
			}
			text = text.Replace(CardActionModAtt.VALUE_ICONS_KEY, text2);
		}
		return text;
	}

	/// <summary>
	/// True when the action targets att, ALL or RANDOM on the current side (CURRENT or BOTH),
	/// whatever the sign.
	/// </summary>
	public override bool HasIncreaseStatAction(AttType att)
	{
		return (this.targetAttribute == att || this.targetAttribute == AttType.ALL || this.targetAttribute == AttType.RANDOM) && (this.targetSide == SideType.CURRENT || this.targetSide == SideType.BOTH);
	}
}
