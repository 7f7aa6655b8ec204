/*
 * Base for card actions that pick targets by side, target kind, subtype and choose mode.
 * CopyValues and Equals extend the base versions with these five fields, and HasManualSelection
 * reports whether the player chooses. CanPlayAction blocks ability cards, and action cards still
 * in hand, when no candidate target exists. It then returns a status that names what is missing.
 */
using System;
using UnityEngine;

[Serializable]
[HelperAction]
public class CardActionTargetSelection : CardAction
{
	[TextDescrParam]
	[LimitSideType(new SideType[]
	{
		SideType.CURRENT,
		SideType.OTHER,
		SideType.BOTH
	})]
	public SideType targetSide = SideType.NONE;

	[TextDescrParam]
	public CardTarget target = CardTarget.NONE;

	[TextDescrParam]
	public CardSubType targetSubType = CardSubType.NONE;

	[TextDescrParam]
	public ChooseType chooseType = ChooseType.NONE;

	[Tooltip("Exclude from targets available to current played card. Only used for MANUAL selections")]
	public bool excludeCurrent;

	public CardActionTargetSelection()
	{
	}

	/// <summary>
	/// Copies from this onto other, not the reverse; other must be a CardActionTargetSelection, or
	/// the cast gives null and the first assignment throws.
	/// </summary>
	public override bool CopyValues(SubAsset other)
	{
		if (!base.CopyValues(other))
		{
			return false;
		}
		CardActionTargetSelection cardActionTargetSelection = other as CardActionTargetSelection;
		cardActionTargetSelection.targetSide = this.targetSide;
		cardActionTargetSelection.target = this.target;
		cardActionTargetSelection.chooseType = this.chooseType;
		cardActionTargetSelection.targetSubType = this.targetSubType;
		cardActionTargetSelection.excludeCurrent = this.excludeCurrent;
		return true;
	}

	public override bool Equals(CardAction otherCardAction)
	{
		CardActionTargetSelection cardActionTargetSelection = otherCardAction as CardActionTargetSelection;
		if (cardActionTargetSelection == null)
		{
			return false;
		}
		if (!base.Equals(cardActionTargetSelection))
		{
			return false;
		}
		return this.targetSide == cardActionTargetSelection.targetSide && this.target == cardActionTargetSelection.target && this.targetSubType == cardActionTargetSelection.targetSubType && this.chooseType == cardActionTargetSelection.chooseType && this.excludeCurrent == cardActionTargetSelection.excludeCurrent;
	}

	public override bool HasSelection()
	{
		return true;
	}

	public override bool HasManualSelection()
	{
		return this.chooseType == ChooseType.MANUAL;
	}

	public override SideLogic.PlayCardStatus CanPlayAction(SideLogic sidePlay, CardInstance cardOwner, SideLogic.PlayCardPurpose purpose)
	{
		SideLogic.PlayCardStatus playCardStatus = base.CanPlayAction(sidePlay, cardOwner, purpose);
		if (playCardStatus != SideLogic.PlayCardStatus.OK)
		{
			return playCardStatus;
		}
		// Target availability is checked only for ability cards and for action cards still in the
		// owner's hand; every other card passes.
		if (cardOwner.asset.cardType == CardType.ABILITY || (cardOwner.asset.cardType == CardType.ACTION && cardOwner.sideLogic.hand.Contains(cardOwner)))
		{
			CardActionSelection cardActionSelection = new CardActionSelection();
			// Collects all candidates whatever chooseType is, and records the subtype on the
			// current card helpers before the count is tested.
			CardGameLogic.Instance.CollectTargets(cardActionSelection, this.targetSide, cardOwner, this.target, ChooseType.ALL, this.targetSubType, this.excludeCurrent);
			CardGameLogic.Instance.CurrentCardHelpers().CurrentActionTargetType = this.targetSubType;
			// With no candidates on the OTHER side, INGAME_ACTIVE gives the no-enemy-follower
			// status, or its subclass variant when a subtype is set, and INGAME_PASSIVE gives
			// no-enemy-support. On any other side, INGAME_ACTIVE gives no-friendly-follower. All
			// other cases stay generic.
			if (cardActionSelection.Count <= 0)
			{
				SideLogic.PlayCardStatus result = SideLogic.PlayCardStatus.CARD_ACTION_CANNOT_PLAY_GENERIC;
				if (this.targetSide == SideType.OTHER)
				{
					if (this.target == CardTarget.INGAME_ACTIVE)
					{
						result = ((this.targetSubType != CardSubType.NONE) ? SideLogic.PlayCardStatus.CARD_ACTION_NO_SUBCLASS_ENEMY_FOLLOWER : SideLogic.PlayCardStatus.CARD_ACTION_NO_ENEMY_FOLLOWER);
					}
					else if (this.target == CardTarget.INGAME_PASSIVE)
					{
						result = SideLogic.PlayCardStatus.CARD_ACTION_NO_ENEMY_SUPPORT;
					}
				}
				else if (this.target == CardTarget.INGAME_ACTIVE)
				{
					result = SideLogic.PlayCardStatus.CARD_ACTION_NO_FRIENDLY_FOLLOWER;
				}
				return result;
			}
		}
		return SideLogic.PlayCardStatus.OK;
	}
}
