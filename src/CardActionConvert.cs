/*
 * Target-selecting action that converts a source attribute of the playing side's character into
 * the target attributes. The amount is either a fixed count or the source value divided by
 * sourceRate. CanPlayAction runs the base checks first, then, except for manual attacks, checks
 * that the character can pay the computed amount. GetNature reports a cost whenever the source is
 * consumed or a fixed count is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CardActionConvert : CardActionTargetSelection {
	[TextDescrParam]
	public List<AttValue> targetAttributes;
	[TextDescrParam]
	public TimeScope timeScope = TimeScope.END_GAME;
	
	[TextDescrParam]
	[Tooltip("sourceFixedTimes > 0 acts as consume == true")]
	public int sourceFixedTimes = 0;
	// or
	[TextDescrParam]
	public bool consumeSourceAttribute = false;
	[TextDescrParam]
	[LimitSideType(SideType.CURRENT, SideType.OTHER)]
	public SideType sourceSide = SideType.NONE;
	[TextDescrParam]
	public AttType sourceAttibute = AttType.STRENGTH;
	[TextDescrParam]
	public int sourceRate = 1;
	
	public override bool Equals(CardAction otherCardAction){
		CardActionConvert other = otherCardAction as CardActionConvert;
		if(other == null) {
			return false;
		}
		if(!base.Equals(other)) {
			return false;
		}
		if(!SameAttributes(targetAttributes, other.targetAttributes) ||
		   timeScope != other.timeScope ||
			sourceSide != other.sourceSide ||
			sourceAttibute != other.sourceAttibute ||
			sourceRate != other.sourceRate ||
			sourceFixedTimes != other.sourceFixedTimes ||
			consumeSourceAttribute != other.consumeSourceAttribute) {
			return false;
		}
        return true;
	}
	
	/// <summary>
	/// Ordered comparison that handles null. The same reference, including both null, counts as
	/// equal. One null or differing counts is unequal. Otherwise each pair is compared with
	/// object.Equals.
	/// </summary>
	private static bool SameAttributes(List<AttValue> a, List<AttValue> b) {
		if(a == b) {
			return true;
		}
		if(a == null || b == null || a.Count != b.Count) {
			return false;
		}
		for(int i = 0; i < a.Count; i++) {
			if(!object.Equals(a[i], b[i])) {
				return false;
			}
		}
		return true;
	}
		
	public override SideLogic.PlayCardStatus CanPlayAction(SideLogic sidePlay, CardInstance cardOwner, SideLogic.PlayCardPurpose purpose) {
		SideLogic.PlayCardStatus stats = base.CanPlayAction(sidePlay, cardOwner, purpose);
		if(stats != SideLogic.PlayCardStatus.OK) {
			return stats;
		}
		
		if(purpose == SideLogic.PlayCardPurpose.MANUAL_ATTACK){
			// no need to check this if the card is going to be immediatelly destroyed
			return SideLogic.PlayCardStatus.OK;
		}
		
		// Collects all characters on the playing side and uses the first one as the attribute
		// owner, so the side is assumed to have at least one character.
		CardActionSelection cas = new CardActionSelection();
		CardGameLogic.Instance.CollectTargets(cas, sidePlay.SideType, null, CardTarget.CHARACTER, ChooseType.ALL, CardSubType.NONE, false);
		CharacterInstance cc = cas.targetCharacters[0];
		// RANDOM picks a random stat the character can consume at cost -1, or null if there is
		// none. Any other type is looked up directly.
		AttributeInstance attSrc = sourceAttibute == AttType.RANDOM ? CardTools.ChooseRandomConsumableStatAttrInst(cc, -1, true) : cc.FindAttribute(sourceAttibute);
		if(attSrc == null) {
			return SideLogic.PlayCardStatus.CARD_ACTION_CANNOT_PLAY_GENERIC;
		}
		
		// Example: with sourceFixedTimes 0, source value 7 and sourceRate 3, the amount is 7/3 =
		// 2. A rate of 0 or below is treated as 1.
		int okValue = sourceFixedTimes > 0 ? sourceFixedTimes : attSrc.Value / Mathf.Max(sourceRate, 1);
		// The amount is passed negated. A zero amount blocks play. With RANDOM, CharacterInstance
		// accepts the consume if any of the three stats can pay, not necessarily the one picked
		// above.
		return okValue > 0 && cc.CanConsumeAttribute(sourceAttibute, -okValue) ?
			SideLogic.PlayCardStatus.OK : SideLogic.PlayCardStatus.CARD_ACTION_CANNOT_PLAY_GENERIC;
	}
	
	public override ActionNature GetNature(CardInstance cardInst) {
		return (consumeSourceAttribute || sourceFixedTimes > 0) ?
			ActionNature.POSITIVE_COST : ActionNature.POSITIVE;
	}
	
	/// <summary>
	/// Stops at the first target attribute matching att, ALL or RANDOM, and is true only if the
	/// target side includes the current side. The source attribute is checked only when no target
	/// matched.
	/// </summary>
	public override bool HasIncreaseStatAction(AttType att) {
		foreach(AttValue attTar in targetAttributes) {
			if(attTar.attType == att || attTar.attType == AttType.ALL || attTar.attType == AttType.RANDOM) {
				if(targetSide == SideType.CURRENT || targetSide == SideType.BOTH) {
					return true;
				}
				return false;
			}
		}
		if(sourceAttibute == att || sourceAttibute == AttType.ALL || sourceAttibute == AttType.RANDOM) {
			if(targetSide == SideType.CURRENT || targetSide == SideType.BOTH) {
				return true;
			}
			return false;
		}
		return false;
	}
}
