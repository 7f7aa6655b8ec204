/*
 * Base serializable card action. It holds the action point and the text-description settings that
 * every action kind shares. It also supplies default answers that subclasses override: the action
 * can be played, can execute, has no selection, is neutral and raises no stat. Subclass Equals
 * overrides call this Equals first and then compare their own fields.
 */
using UnityEngine;

[System.Serializable]
[HelperAction]
public class CardAction : SubAsset {
	[HideInInspector]
	public CardAction parent;
	[TextDescrParam]
	public ActionPoint actionPoint;
	[HideInInspector]
	[SerializeField]
	public string textDescription;
	[HideInInspector]
	public string textDescriptionIntepreted;
	[SerializeField]
	public bool showTextDescription = true;
	
	/// <summary>
	/// Copies this action's values into other, not the other way round, and copies only actionPoint
	/// and showTextDescription. other must be a CardAction, since the failed cast gives null and is
	/// dereferenced.
	/// </summary>
	public override bool CopyValues(SubAsset other) {
		CardAction otherAction = other as CardAction;
		otherAction.actionPoint = actionPoint;
		otherAction.showTextDescription = showTextDescription;
		return true;
	}
	
	public virtual bool Equals(CardAction otherCardAction) {
		if(actionPoint != otherCardAction.actionPoint ||
		   showTextDescription != otherCardAction.showTextDescription) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns empty when the description is hidden. If no interpreted text is set, it falls back
	/// to the runtime class name, e.g. "CardActionDrawCards".
	/// </summary>
	public virtual string GetDescription(CardInstance cardInst = null) {
		if(!showTextDescription) {
			return string.Empty;
		}
		if(textDescriptionIntepreted == null || textDescriptionIntepreted.Length <= 0) {
			return GetType().Name;
		}
		return textDescriptionIntepreted;
	}
	
	/// <summary>
	/// Gives the action that actually runs for the card. CardActionConditional overrides this to
	/// return one of its branches.
	/// </summary>
	public virtual CardAction GetActualAction(CardInstance cardInst) {
		return this;
	}
	
	public virtual SideLogic.PlayCardStatus CanPlayAction(SideLogic sidePlay, CardInstance cardOwner, SideLogic.PlayCardPurpose purpose) {
		return SideLogic.PlayCardStatus.OK;
	}
	
	public virtual bool CanExecuteAction(CardInstance cardInst) {
		return true;
	}
	
	public virtual bool HasSelection() {
		return false;
	}
	
	public virtual bool HasManualSelection() {
		return false;
	}
	
	public virtual ActionNature GetNature(CardInstance cardInst) {
		return ActionNature.NEUTRAL;
	}
	
	public virtual bool HasIncreaseStatAction(AttType att) {
		return false;
	}
}
