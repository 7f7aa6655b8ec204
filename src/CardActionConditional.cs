/*
 * Action that chooses between two child actions when played, by evaluating a condition tree
 * through the card's SideLogic. Cond is a recursive node that holds a logic operator, child nodes
 * and one stat comparison. The action's nature is the nature of whichever branch the condition
 * selects for the given card instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CardActionConditional : CardAction {
	[Serializable]
	public enum LogicOp { NONE=-1, AND=0, OR=1, NOT=2 };

	[Serializable]
	public class Cond{
		public LogicOp operation;
		public List<Cond> children;
		public GameStat gameStat;
		public AttrCompareType compareType;
		public int refValue;

		/// <summary>
		/// Compares the operator, then the children pairwise in order, then the stat, compare type
		/// and reference value. Children are walked only when this node has a child list.
		/// </summary>
		public bool Equals(Cond other){
			if(operation != other.operation) {
				return false;
			}
			
			if(children != null) {
				if(other.children != null && children.Count != other.children.Count) {
					return false;
				}
				for(int i=0; i<children.Count; ++i) {
					if(!children[i].Equals(other.children[i])) {
						return false;
					}
				}
			}

			if(!gameStat.Equals(other.gameStat) ||
			   compareType != other.compareType ||
			   refValue != other.refValue) {
				return false;
			}
				
			return true;
		}
	};
	
	public Cond condition;
	[TextDescrParam]
	[HideInInspector]
	public CardAction ifAction;
	[TextDescrParam]
	[HideInInspector]
	public CardAction elseAction;

	public override bool Equals(CardAction otherCardAction){
		CardActionConditional other = otherCardAction as CardActionConditional;
		if(other == null) {
			return false;
		}
		if(!base.Equals(other)) {
			return false;
		}

		// The condition tree and both branches must all match, each checked through its own
		// Equals.
		if(!condition.Equals(other.condition) ||
		   !ifAction.Equals(other.ifAction) ||
		   !elseAction.Equals(other.elseAction)) {
			return false;
		}
        return true;
	}
	
	public override CardAction GetActualAction(CardInstance cardInst) {
		// The condition is evaluated on every call and never cached, so the chosen branch follows
		// the current game state.
		return cardInst.sideLogic.EvalCond(cardInst, condition) ? ifAction : elseAction;
	}
	
	public override ActionNature GetNature(CardInstance cardInst) {
		return GetActualAction(cardInst).GetNature(cardInst);
	}

	/// <summary>
	/// Answers true if either branch could raise the stat, whichever branch the condition would
	/// pick at play time.
	/// </summary>
	public override bool HasIncreaseStatAction(AttType att) {
		Util.Assert(ifAction != null);
		Util.Assert(elseAction != null);
        if ((ifAction != null && ifAction.HasIncreaseStatAction(att)) || (elseAction != null && elseAction.HasIncreaseStatAction(att))) {
			return true;
		}
		return false;
	}
}
