/*
 * Turns local player moves into PVP actions and hands each one to parent.pvpClient.DoAction, doing
 * nothing when there is no client. FindGameObject encodes cards and characters as an ownership
 * flag, a zone type and an index within that zone, and the receiver component resolves these back
 * into objects. Draw, mulligan, summon and attribute messages carry slot ids, summon indices or an
 * enum value instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPPlayerSenderComponent
{
    private PVPPlayerLogic parent;

    public PVPPlayerSenderComponent(PVPPlayerLogic _parent)
	{
		parent = _parent;
	}

    public void SendEventDrawCard(CardInstance card)
	{
		// The second test also catches a client object that reports itself equal to null even
		// though the reference is set.
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.DrawCardAction action = new PVP.DrawCardAction();
			action.deckSlotId = card.slotId;

			parent.pvpClient.DoAction(action);
		}
	}

	public void SendEventPlayCard(CardInstance card)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.CardItemsAction action = new PVP.CardItemsAction();
			// The played card goes in as the only object, at index 0, which is the only one the
			// receiver reads.
			action.selected_objects.Add(FindGameObject(card));			
			action.type = (byte)PVP.ActionType.PlayCard;
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendEventEndTurn()
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.ClientAction action = new  PVP.ClientAction();
			action.type = (byte)PVP.ActionType.EndTurn;
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendRandomSelectEvent(CardActionSelection selection)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.CardItemsAction action = CreateActionFromSelection(selection);
			action.type = (byte)PVP.ActionType.RandomSelect;
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendUserSelectEvent(CardActionSelection cardAction)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.CardItemsAction action = CreateActionFromSelection(cardAction);
			action.type = (byte)PVP.ActionType.UserSelect;
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendDiscardHandCardEvent(CardInstance card)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.CardItemsAction action = new PVP.CardItemsAction();
			PVP.GameObjectAction gameObj = FindGameObject(card);
			action.selected_objects.Add(gameObj);			
			// A discard is sent as a user selection of the single hand card, so the receiver
			// handles it like any other manual selection.
			action.type = (byte)PVP.ActionType.UserSelect;
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendCardDragEvent(CardListItem item, bool bStartDrag)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			CardListItemData itemData = item.data as CardListItemData;

            PVP.DraagCardAction action = new PVP.DraagCardAction();
			action.bStartDrag = bStartDrag;
			// The card's position in the hand is sent rather than the widget item; FindIndex gives
			// -1 when the card is not in the hand.
			action.cardHandIndex = parent.hand.Items.FindIndex(delegate(CardInstance x){return x == (item.data as CardListItemData).cardInst;});
			
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendMulliganActionEvent(List<CardInstance> cards)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.MulliganAction action = new PVP.MulliganAction();
			action.type = (byte)PVP.ActionType.MulliganActionEvent;
			// Slot ids are written in list order; the receiver looks each one up in its deck.
			action.cardIds = new int[cards.Count];
			for(int i = 0; i <cards.Count; i++)
			{
				action.cardIds[i] = cards[i].slotId;
			}

			parent.pvpClient.DoAction(action);
		}
	}

    public void SendEventSideAttack()
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			//2 objects in list one for attacker one for target
			PVP.CardItemsAction action = new PVP.CardItemsAction();
			// The attacker must come first and the defender second, because the receiver reads
			// them at indices 0 and 1.
			action.selected_objects.Add(FindGameObject(parent.SideAttackEvent.attacker));
			action.selected_objects.Add(FindGameObject(parent.SideAttackEvent.defender));
			action.type = (byte)PVP.ActionType.SideAttack;

			parent.pvpClient.DoAction(action);
		}
	}

	public void SendEventSummonCard( int index)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.DrawCardAction action = new PVP.DrawCardAction();
			// The index points into the running summon action's summonables list, not into the
			// deck.
			action.deckSlotId = index;
			action.type = (byte)PVP.ActionType.SummonCard;
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendEventGetInHandCard( int index)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.DrawCardAction action = new PVP.DrawCardAction();
			action.deckSlotId = index;
			// Encoded the same way as SendEventSummonCard, with the SummonCard type.
			action.type = (byte)PVP.ActionType.SummonCard;
			parent.pvpClient.DoAction(action);
		}
	}

	public void SendEventChooseRandomAttTarget(AttType target)
	{
		if(parent.pvpClient  !=  null  &&  parent.pvpClient.Equals(null)==false)
		{
			PVP.DrawCardAction action = new PVP.DrawCardAction();
			// The attribute enum is sent as its integer value and cast back to AttType when
			// received.
			action.deckSlotId = (int)target;
			action.type = (byte)PVP.ActionType.ChooseAttributeTargetEvent;
			parent.pvpClient.DoAction(action);
		}
	}

	private PVP.CardItemsAction CreateActionFromSelection(CardActionSelection selection)
	{
		PVP.CardItemsAction action = new PVP.CardItemsAction();
		// Characters are listed before cards, each group in its selection order.
		foreach(CharacterInstance charInst in selection.targetCharacters)
		{
			PVP.GameObjectAction obj = FindGameObject(charInst);
			action.selected_objects.Add(obj);
		}
		foreach(CardInstance cardInst in selection.targetCards)
		{
			PVP.GameObjectAction obj = FindGameObject(cardInst);
			action.selected_objects.Add(obj);
		}
		return action;
	}

	/// <summary>
	/// Searches the parent's characters, hand, ingame and ingameEnc lists in that order and stops
	/// at the first list that holds inst, recording mine = true, the zone and the index.
	/// </summary>
	private PVP.GameObjectAction FindGameObject(EntityInstance inst)
	{
		PVP.GameObjectAction result = new PVP.GameObjectAction();

		SideLogic side = parent;
		if(side.characters.Items.Find(delegate(CharacterInstance x){return x == inst;}) != null)
		{
			result.mine = true;
			result.objectType = PVP.GameObjectType.Type_Character;
			result.objectIndex = side.characters.Items.FindIndex( delegate(CharacterInstance x){return x == inst;});
		}
		else if(side.hand.Items.Find(delegate(CardInstance x){return x == inst;}) != null)
		{
			result.mine = true;
			result.objectType = PVP.GameObjectType.Type_Hand;
			result.objectIndex = side.hand.Items.FindIndex( delegate(CardInstance x){return x == inst;}); 
		}
		else if(side.ingame.Items.Find(delegate(CardInstance x){return x == inst;}) != null)
		{
			result.mine = true;
			result.objectType = PVP.GameObjectType.Type_Ingame;
			result.objectIndex = side.ingame.Items.FindIndex( delegate(CardInstance x){return x == inst;}); 
		}
		else if(side.ingameEnc.Items.Find(delegate(CardInstance x){return x == inst;}) != null)
		{
			result.mine = true;
			result.objectType = PVP.GameObjectType.Type_IngameEnc;
			result.objectIndex = side.ingameEnc.Items.FindIndex( delegate(CardInstance x){return x == inst;}); 
		}

		// The other player's four zones are searched only if objectIndex is still -1 after the
		// checks on the parent's own side. If neither side holds inst, the result keeps the values
		// the new object was created with.
		if(result.objectIndex == -1)
		{
			side = CardGameLogic.Instance.GetOtherPlayer(parent);
			result.mine = false;
			if(side.characters.Items.Find(delegate(CharacterInstance x){return x == inst;}) != null)
			{
				result.objectType = PVP.GameObjectType.Type_Character;
				result.objectIndex = side.characters.Items.FindIndex( delegate(CharacterInstance x){return x == inst;});
			}
			else if(side.hand.Items.Find(delegate(CardInstance x){return x == inst;}) != null)
			{
				result.objectType = PVP.GameObjectType.Type_Hand;
				result.objectIndex = side.hand.Items.FindIndex( delegate(CardInstance x){return x == inst;}); 
			}
			else if(side.ingame.Items.Find(delegate(CardInstance x){return x == inst;}) != null)
			{
				result.objectType = PVP.GameObjectType.Type_Ingame;
				result.objectIndex = side.ingame.Items.FindIndex( delegate(CardInstance x){return x == inst;}); 
			}
			else if(side.ingameEnc.Items.Find(delegate(CardInstance x){return x == inst;}) != null)
			{
				result.objectType = PVP.GameObjectType.Type_IngameEnc;
				result.objectIndex = side.ingameEnc.Items.FindIndex( delegate(CardInstance x){return x == inst;}); 
			}
		}
		return result;
	}
}
