/*
 * Action that puts cards into hand. The cards are stored as names and resolved through CardManager
 * on every read of summonables. A name with no available card asserts and is skipped, so the list
 * can be shorter than the name list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CardActionGetInHand : CardAction {
	public List<string> summonables_names;
	public List<CardAsset> summonables {
		get {
			List<CardAsset> chList = new List<CardAsset>(summonables_names.Count);
			for(int i=0; i<summonables_names.Count; ++i) {
				CardAsset ca = CardManager.Instance.FindAvailableCardByName(summonables_names[i]);
				Util.Assert(ca != null);
				if(ca != null) {
					chList.Add(ca);
				}
			}
			return chList;
		}
	}
	
	public CardActionGetInHand() {
	}
	
	public override bool Equals(CardAction otherCardAction) {
		CardActionGetInHand other = otherCardAction as CardActionGetInHand;
		if(other == null) {
			return false;
		}
		if(!base.Equals(other)) {
			return false;
		}
		
		// A null name list here matches any other list. A non-null list needs the other to be
		// non-null, with the same names in the same order.
		if(summonables_names != null) {
			if(other.summonables_names != null) {
				if(summonables_names.Count != other.summonables_names.Count) {
					return false;
				}
				for(int i=0; i<summonables_names.Count; ++i) {
					if(summonables_names[i] != other.summonables_names[i]) {
						return false;
					}
				}
			}
			else {
				return false;
			}
		}
        return true;
	}
	
	public override ActionNature GetNature(CardInstance cardInst) {
		return ActionNature.NEUTRAL;
	}
}
