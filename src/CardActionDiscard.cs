/*
 * Target-selecting discard action with no fields of its own, so equality is the base comparison.
 * Once the base checks pass, playing it from a LOCATION card still returns
 * CARD_ACTION_NOT_ENOUGH_SKIP_LOCATION.
 */
using System;
using UnityEngine;


[System.Serializable]
public class CardActionDiscard : CardActionTargetSelection {
	public override bool Equals(CardAction otherCardAction){
		return base.Equals(otherCardAction);
	}
	
	public override SideLogic.PlayCardStatus CanPlayAction(SideLogic sidePlay, CardInstance cardOwner, SideLogic.PlayCardPurpose purpose) {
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
}
