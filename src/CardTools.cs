using System.Collections.Generic;
using UnityEngine;

public class CardTools {
	/// <summary>
	/// NEVER blocks the action and ALWAYS allows it at every point; otherwise the card's point
	/// must equal the state machine's current point exactly.
	/// </summary>
	public static bool CanExecuteAction(ActionPoint fsmActionPoint, ActionPoint cardActionPoint) {
		if(cardActionPoint == ActionPoint.NEVER) {
			return false;
		}
		if(cardActionPoint == ActionPoint.ALWAYS) {
			return true;
		}
		return (cardActionPoint == fsmActionPoint);
	}
	
	/// <summary>
	/// Returns null when the selectable has no CardListItem, so any selectable can be passed in
	/// without checking its type first.
	/// </summary>
	public static CardInstance GetCardFromSelectable(UISelectable uisel) {
		CardListItem lit = uisel.gameObject.GetComponent<CardListItem>();
		if(lit == null) {
			return null;
		}
		else {
			return GetCardFromListItem(lit);
		}
	}
	
	/// <summary>
	/// Both asserts are checks only: if the item's data is not CardListItemData, this still returns
	/// null instead of throwing.
	/// </summary>
	public static CardInstance GetCardFromListItem(CardListItem cardItem) {
		Util.Assert(cardItem != null);
		CardListItemData citd = cardItem.data as CardListItemData;
		Util.Assert(citd != null);
		return citd != null ? citd.cardInst : null;
	}
	
	public static EntityInstance GetEntityFromSelectable(UISelectable uisel) {
		EntityListItem lit = uisel.gameObject.GetComponent<EntityListItem>();
		if(lit == null) {
			return null;
		}
		else {
			return GetEntityFromListItem(lit);
		}
	}
	
	public static EntityInstance GetEntityFromListItem(EntityListItem cardItem) {
		EntityListItemData citd = cardItem.data as EntityListItemData;
		Util.Assert(citd != null);
		return citd != null ? citd.entInst : null;
	}
	
	/// <summary>
	/// Turns a refusal status into text for the player. All four attribute shortfalls share one
	/// message. Any status not listed gets a default that depends on whether the card is an
	/// ability.
	/// </summary>
	public static string GetCannotPlayCardMesage(SideLogic.PlayCardStatus playCardStatus, CardInstance cardInst) {
		switch(playCardStatus) {
		// Normal
		case SideLogic.PlayCardStatus.NO_MANA:
			return GameText.Instance.tutorialWarningNotEnoughMana;
		case SideLogic.PlayCardStatus.NO_INGAME_SLOTS:
			return GameText.Instance.tutorialWarningBoardFull;
		case SideLogic.PlayCardStatus.NO_INGAME_ENC_SLOTS:
			return GameText.Instance.tutorialWarningSupportFull;
		case SideLogic.PlayCardStatus.STUNNED:
			return GameText.Instance.ingameCannotPlayThisTurn;
		// Action
		case SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_ATTRIBUTES:
			return GameText.Instance.ingameActionNotEnoughAttributes;
		case SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_DEXTERITY:
			return GameText.Instance.ingameActionNotEnoughAttributes;
		case SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_WISDOM:
			return GameText.Instance.ingameActionNotEnoughAttributes;
		case SideLogic.PlayCardStatus.CARD_ACTION_NOT_ENOUGH_STRENGTH:
			return GameText.Instance.ingameActionNotEnoughAttributes;
		case SideLogic.PlayCardStatus.CARD_ACTION_NO_FRIENDLY_FOLLOWER:
			return GameText.Instance.ingameActionNoFriendlyFollower;
		case SideLogic.PlayCardStatus.CARD_ACTION_NO_ENEMY_FOLLOWER:
			return GameText.Instance.ingameActionNoEnemyFollower;
		case SideLogic.PlayCardStatus.CARD_ACTION_NO_ENEMY_SUPPORT:
			return GameText.Instance.ingameActionNoEnemySupport;
		case SideLogic.PlayCardStatus.CARD_ACTION_NO_SUBCLASS_ENEMY_FOLLOWER:
			CardHelpers ch = CardGameLogic.Instance.CurrentCardHelpers();
			// The subclass is named only when the current helpers know a target subtype; otherwise
			// the generic enemy-follower text is used.
			if(ch != null && ch.CurrentActionTargetType != CardSubType.NONE) {
				// the _ is used in some subclasses names, replace the _ with space for nicer text
				return string.Format(GameText.Instance.ingameActionNoSubclassEnemyFollower, ch.CurrentActionTargetType.ToString().Replace("_", " "));
			}
			else {
				return GameText.Instance.ingameActionNoEnemyFollower;
			}
		default:
			return cardInst.asset.cardType == CardType.ABILITY ?
					GameText.Instance.tutorialWarningCannotPlayAbilityDefault :
					GameText.Instance.tutorialWarningCannotPlayCardDefault;
		}
	}
	
	/// <summary>
	/// value is the left operand, so Compare(2, 3, LESS) is true. ANY always passes, and an unknown
	/// compare type logs a warning and fails.
	/// </summary>
	public static bool Compare(int value, int refValue, AttrCompareType compareType) {
		switch(compareType) {
		case AttrCompareType.ANY : return true;
		case AttrCompareType.EQUAL : return value == refValue;
		case AttrCompareType.LESS : return value < refValue;
		case AttrCompareType.LESS_OR_EQUAL : return value <= refValue;
		case AttrCompareType.MORE : return value > refValue;
		case AttrCompareType.MORE_OR_EQUAL : return value >= refValue;
		}
		Util.WarnIllegal();
		return false;
	}
	
		
	/// <summary>
	/// Stat values are ignored here; only whether the character has the stat matters. Returns NONE
	/// when it has none of the three.
	/// </summary>
	public static AttType ChooseRandomAvailableStatAttrOnlyByExistence(CharacterInstance character) {
		List<AttType> statsAvailableList = new List<AttType>();
		if(character.brawn != null) {
			statsAvailableList.Add(AttType.STRENGTH);
		}
		if(character.agility != null) {
			statsAvailableList.Add(AttType.DEXTERITY);
		}
		if(character.wisdom != null) {
			statsAvailableList.Add(AttType.WISDOM);
		}
		if(statsAvailableList.Count > 0) {
			return RandomUtil.RandomElement(statsAvailableList);
		}
		return AttType.NONE;
	}
	
	/// <summary>
	/// Picks at random among the stats that can pay cost. A null character gives NONE.
	/// </summary>
	public static AttType ChooseRandomConsumableStatAttr(CharacterInstance character, int cost, bool chooseNoneIfNoneAvailable) {
		if(character == null) {
			return AttType.NONE;
		}
		
		List<AttType> statsAvailableList = new List<AttType>();
		if(character.CanConsumeAttribute(AttType.STRENGTH, cost)) {
			statsAvailableList.Add(AttType.STRENGTH);
		}
		if(character.CanConsumeAttribute(AttType.DEXTERITY, cost)) {
			statsAvailableList.Add(AttType.DEXTERITY);
		}
		if(character.CanConsumeAttribute(AttType.WISDOM, cost)) {
			statsAvailableList.Add(AttType.WISDOM);
		}
		if(statsAvailableList.Count > 0) {
			return RandomUtil.RandomElement(statsAvailableList);
		}
		// consuming requires value > cost, that means that if you have 0 on a stat you don't have <cost> on that stat
		// some actions (discard) work like this: if the entity has a stat (ANY VALUE > 0), it can be discarded for consuming the stat
		// this should normally be false, but a Bug with a character having no value (0) on one stat[Wisdom] made
		// all cards that could force discard, alwayes discarding only those with 0 Wisdom on editor 
		if(chooseNoneIfNoneAvailable) {
			return AttType.NONE;
		}
		// Falls back to any stat the character has, whatever its value.
		return ChooseRandomAvailableStatAttrOnlyByExistence(character);
	}
	
	public static AttributeInstance ChooseRandomConsumableStatAttrInst(CharacterInstance character, int cost, bool chooseNoneIfNoneAvailable) {
		AttType statAtt = ChooseRandomConsumableStatAttr(character, cost, chooseNoneIfNoneAvailable);
		// A null character always yields NONE here, so FindAttribute is never reached with it.
		return statAtt == AttType.NONE ? null : character.FindAttribute(statAtt);
	}
	
	public static List<UISelectable> FilterSelectables(CardActionTargetSelection cardAction, EntityInstance relativeEntity) {
		// target can be null, meaning current card is the target (for self targetting actions like destroy/cancel/move card)
		// if target is current, it uses CharacterItem class. For filtering, match <EntityListItem>
		List<UISelectable> uiSelList = CardGameLogic.Instance.FindSelectableItems(cardAction.target, cardAction.targetSubType, cardAction.targetSide, relativeEntity, (cardAction.excludeCurrent ? relativeEntity : null));
		return uiSelList;
	}
	
	public static List<UISelectable> FilterSelectablesForFirstManualSelection(CardInstance cardInst, EntityInstance relativeEntity) {
		// Only the first action with manual selection is used. Returns null when there is none or
		// when that action is not a CardActionTargetSelection.
		CardActionTargetSelection cardAction = cardInst.asset.Actions.Find( (ca) => { return ca.HasManualSelection(); } ) as CardActionTargetSelection;
		if(cardAction == null) {
			return null;
		}
		
		List<UISelectable> uiSelList = CardGameLogic.Instance.FindSelectableItems(cardAction.target, cardAction.targetSubType, cardAction.targetSide, relativeEntity, (cardAction.excludeCurrent ? relativeEntity : null));
		return uiSelList;
	}
	
	public static UISelectable GetUISelectable(CardInstance cardInst) {
		CardListItem cardListItem = CardGameLogic.Instance.FindCardWidget(cardInst);
		return cardListItem.GetComponent<UISelectable>();
	}
}
