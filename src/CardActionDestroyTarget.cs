/*
 * Target-selecting action that destroys its target. It has no fields of its own, so equality is
 * the base comparison. Its nature is always DAMAGER, and it is refused for LOCATION cards even
 * when the base checks pass.
 */
using System;
using UnityEngine;


[System.Serializable]
public class CardActionDestroyTarget : CardActionTargetSelection {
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
	
	public override ActionNature GetNature(CardInstance cardInst) {
		return ActionNature.DAMAGER;
	}
}
