/*
 * Action that draws cards. The count comes from a ValueData that is a direct value, an evaluated
 * game stat, or a character attribute converted at a rate. The same count gates execution, which
 * needs it to be positive. GetDescription replaces the {ValueIcons} key with one attribute tag per
 * rate unit.
 */
using UnityEngine;

[System.Serializable]
public class CardActionDrawCards : CardAction {
	public ValueData drawCount;

	[ReadOnly]
	public SideType targetSide = SideType.CURRENT;
	
	public CardActionDrawCards() {
	}
	
	public override bool Equals(CardAction otherCardAction){
		CardActionDrawCards other = otherCardAction as CardActionDrawCards;
		if(other == null) {
			return false;
		}
		if(!base.Equals(other)) {
			return false;
		}
		if(!drawCount.Equals(other.drawCount) || 
		   targetSide != other.targetSide) {
			return false;
		}
        return true;
	}
	
	public override SideLogic.PlayCardStatus CanPlayAction(SideLogic sidePlay, CardInstance cardOwner, SideLogic.PlayCardPurpose purpose){
		SideLogic.PlayCardStatus stats = base.CanPlayAction(sidePlay, cardOwner, purpose);
		if(stats != SideLogic.PlayCardStatus.OK) {
			return stats;
		}			
		
		// after all tests, location cards don't have SKIP availability
		if(cardOwner.asset.cardType == CardType.LOCATION) {
			return SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_SKIP_LOCATION;
		}
		return SideLogic.PlayCardStatus.OK;
	}
	
	public override bool CanExecuteAction(CardInstance cardInst) {
		// A computed count of zero or less, such as a missing source attribute, stops the action
		// from executing.
		return base.CanExecuteAction(cardInst) && GetValue(cardInst) > 0;
	}

	public static string VALUE_ICONS_KEY = "{ValueIcons}";

	/// <summary>
	/// Evaluates against the card that CardMachineLogic is currently processing.
	/// </summary>
	public int GetValue() {
		return GetValue(CardMachineLogic.Current.CurrentCard);
	}
	
	public int GetValue(CardInstance cardInst) {
		if (drawCount.valueType == ValueType.DIRECT) {
			return drawCount.value;
		}
		if(drawCount.valueType == ValueType.FROM_STAT) {
			return cardInst.sideLogic.EvalStat(cardInst, drawCount.sourceSide, drawCount.statId, drawCount.statSubType);
		}
		if(drawCount.valueType == ValueType.CONVERT_ATT) {
			// Reads the first character of the chosen side. A missing attribute yields 0.
			SideLogic sl = cardInst.GetSideLogic(drawCount.sourceSide);
			CharacterInstance sc = sl.characters[0];
			AttributeInstance ai = sc.FindAttribute(drawCount.sourceAttribute);
			if(ai == null) {
				return 0;
			}
			// Divides before multiplying. Value 7, sourceRate 3 and multiplier 2 give 7/3*2 = 4,
			// not 14/3.
			int ret = ai.Value / drawCount.sourceRate * drawCount.value;
			return ret;
		}
		// Any other value type asserts and then falls back to the direct value.
		Util.Assert(false);
		return drawCount.value;
	}

	public override ActionNature GetNature(CardInstance cardInst) {
		return ActionNature.NEUTRAL;
	}

	public override string GetDescription(CardInstance cardInst) {
		string text = base.GetDescription(cardInst);

		// Example: sourceRate 2 with sourceAttribute WISDOM turns the key into "[wisdom][wisdom]".
		// A rate of 0 or below replaces the key with nothing.
		if (text.Contains(VALUE_ICONS_KEY)) {
			int rate = drawCount.sourceRate;
			string attName = drawCount.sourceAttribute.ToString().ToLower();
			string tag = "[" + attName + "]";
			string icons = string.Empty;
			while (rate > 0) {
				icons += tag;
				rate--;
			}
			text = text.Replace(VALUE_ICONS_KEY, icons);
		}

		return text;
	}
}
