/*
 * Queues PVP actions that arrive from the network and replays them on the owning player's game
 * state when asked. OnActionReceived only appends to the queue. Callers check
 * HasUnprocessedActionsOfType and then call ProcessOneActionOfType, which passes the first
 * matching action to ProcessAction. ProcessAction picks a handler from the action's byte type, and
 * that handler resolves the encoded side, zone and index back into cards, characters or
 * attributes. The action is then dropped from the queue. Index-based references are checked with
 * IsValidIndex, so out-of-range indices are ignored instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPPlayerReceiverComponent
{
    private PVPPlayerLogic parent;

	/// <summary>
	/// Kept in arrival order, which decides which of several actions of the same type runs first;
	/// entries leave only through ProcessAction.
	/// </summary>
	private List<PVP.ClientAction> unprocessedActions;

    public PVPPlayerReceiverComponent(PVPPlayerLogic _parent)
	{
		parent = _parent;

		unprocessedActions = new List<PVP.ClientAction>();
	}

	public void OnActionReceived(PVP.ClientAction action)
	{
		unprocessedActions.Add(action);
	}

	public bool HasUnprocessedActionsOfType(PVP.ActionType eType)
	{
		bool bFound = false;
		// Linear scan; the action stores its type as a byte, so the enum is cast before comparing.
		foreach(PVP.ClientAction action in unprocessedActions)
		{
			if(action.type == (byte)eType)
			{
				bFound = true;
				break;
			}
		}
		return bFound;
	}

	public void ProcessOneActionOfType(PVP.ActionType eType)
	{
		foreach(PVP.ClientAction action in unprocessedActions)
		{
			if(action.type == (byte)eType)
			{
				ProcessAction(action);
				// This break is required because ProcessAction has just removed this action from
				// the list being enumerated, and continuing the foreach would throw. At most one
				// action is processed per call, and none if no action matches.
				break;
			}
		}
	}

	protected void ProcessAction(PVP.ClientAction action)
	{
		UnityEngine.Debug.Log("Process  Message of type: " + ((PVP.ActionType)action.type).ToString());

		// Each case casts the payload with as, so a payload of a different class reaches its
		// handler as null; the draw, play, drag, side-attack and summon handlers return on null.
		switch(action.type)
		{
			case (byte)PVP.ActionType.DrawCard:
			{
				ProcessDrawCardAction(action as PVP.DrawCardAction);
			}
			break;

			case (byte)PVP.ActionType.PlayCard:
			{
				ProcessPlayCardAction(action as PVP.CardItemsAction);
			}
			break;

			case (byte)PVP.ActionType.EndTurn:
			{
				parent.ManualEndTurn();
			}
			break;

			case (byte)PVP.ActionType.UserSelect:
			{
				ProcessManualSelectAction(action as PVP.CardItemsAction);
			}
			break;

			case (byte)PVP.ActionType.RandomSelect:
			{
				ProcessRandomSelectAction(action as PVP.CardItemsAction);
			}
			break;

			case (byte)PVP.ActionType.DragCard:
			{
				ProcessDragCardAction(action as PVP.DraagCardAction);
			}
			break;
			
			case (byte)PVP.ActionType.MulliganActionEvent:
			{
				ProcessMulliganActionEvent(action as PVP.MulliganAction);
			}
			break;

			case (byte)PVP.ActionType.SideAttack:
			{
				ProcessSideAttackEvent(action as PVP.CardItemsAction);
			}
			break;

            case (byte)PVP.ActionType.SummonCard:
			{
				ProcessCardSummonEvent(action as PVP.DrawCardAction);
			}
			break;

            case (byte)PVP.ActionType.ChooseAttributeTargetEvent:
			{
				ProcessChooseRandomAttTarget(action as PVP.DrawCardAction);
			}
			break;

			default:
			break;
		}

		// Removal comes after dispatch, so an action whose type falls to the default branch is
		// still dropped from the queue.
		unprocessedActions.Remove(action);
	}

	private void ProcessDrawCardAction(PVP.DrawCardAction action)
	{
		if(action !=  null)
		{
			// The deck is searched by slot id, and an id with no matching card is ignored.
			CardInstance card = parent.deck.GetElementById(action.deckSlotId);
			if(card !=  null)
			{
				parent.deck.Remove(card);
				parent.deck.Add(card);
			}
		}
	}

	private void ProcessPlayCardAction(PVP.CardItemsAction action)
	{
		// Only the first selected object is used. A hand card becomes the current card and is also
		// added to sideEntity at the hand widget's drag-item position and size. A character only
		// becomes the current card.
		if(action !=  null && IsValidIndex(action.selected_objects, 0))
		{
			SideLogic side = parent;
			PVP.GameObjectAction obj = action.selected_objects[0];
			if(obj.objectType == PVP.GameObjectType.Type_Hand)
			{
				if(!IsValidIndex(side.hand.Items, obj.objectIndex))
				{
					return;
				}
				side.CurrentCard = side.hand.Items[obj.objectIndex];
			
				side.sideEntity.Add(side.CurrentCard, side.Widget.Hand.dragItem.GetComponent<Gfx2DRect>().position, side.Widget.Hand.dragItem.GetComponent<Gfx2DRect>().size, EntityListItemData.OwnerType.TRANSFER_TO_INGAME);
			}
			else if(obj.objectType == PVP.GameObjectType.Type_Character)
			{
				if(IsValidIndex(side.characters.Items, obj.objectIndex))
				{
					side.CurrentCard = side.characters.Items[obj.objectIndex];
				}
			}
		}
	}

	private void ProcessDragCardAction(PVP.DraagCardAction action)
	{
		// The sender writes -1 here when the card is not in its hand, and IsValidIndex rejects
		// that.
		if(action != null && IsValidIndex(parent.Widget.Hand.itemList, action.cardHandIndex))
		{
			CardListItem item =  parent.Widget.Hand.itemList[action.cardHandIndex] as CardListItem;
			if(item != null)
			{
				parent.OnDragCard(item, action.bStartDrag);
			}
		}
	}

	private void ProcessMulliganActionEvent(PVP.MulliganAction act)
	{
		//remove cards from deck
		//add them to mulligan pile
		foreach(int cardId in act.cardIds)
		{
			CardInstance card = parent.deck.GetElementById(cardId);
			if(card !=  null)
			{
				parent.deck.Remove(card);
				parent.mulligan.Add(card);
			}
		}

		parent.m_ShowMulligan.Value = false;		
	}

	private void ProcessManualSelectAction(PVP.CardItemsAction action)
	{
		foreach(PVP.GameObjectAction obj in action.selected_objects)
		{
			SideLogic side = parent;
			// mine == false makes the index refer to the other player's lists, because
			// FindGameObject on the sending side encodes ownership relative to its own player.
			if(obj.mine==false)
			{
				side = CardGameLogic.Instance.GetOtherPlayer(parent);
			}

			// While a card machine is running, each object is added to its selection. Otherwise
			// the object replaces parent.CurrentCard, so with several objects the last valid one
			// wins.
			bool bMachineRunning =  CardMachineLogic.Current  !=  null  &&  CardMachineLogic.Current.IsRunning();
			switch(obj.objectType)
			{
				case PVP.GameObjectType.Type_Character:
				{
					if(!IsValidIndex(side.characters.Items, obj.objectIndex))
					{
						break;
					}
					if(bMachineRunning)
					{
						CardMachineLogic.Current.AddSelection(side.characters.Items[obj.objectIndex]);
					}
					else
					{
						parent.CurrentCard = side.characters.Items[obj.objectIndex];
					}
				}
				break;

				case PVP.GameObjectType.Type_Hand:
				{
					if(!IsValidIndex(side.hand.Items, obj.objectIndex))
					{
						break;
					}
					if(bMachineRunning)
					{
						CardMachineLogic.Current.AddSelection(side.hand.Items[obj.objectIndex]);
					}
					else
					{
						parent.CurrentCard = side.hand.Items[obj.objectIndex];
					}
				}
				break;

				case PVP.GameObjectType.Type_Ingame:
				{
					if(!IsValidIndex(side.ingame.Items, obj.objectIndex))
					{
						break;
					}
					if(bMachineRunning)
					{
						CardMachineLogic.Current.AddSelection(side.ingame.Items[obj.objectIndex]);
					}
					else
					{
						parent.CurrentCard = side.ingame.Items[obj.objectIndex];
					}
				}
				break;

				case PVP.GameObjectType.Type_IngameEnc:
				{
					if(!IsValidIndex(side.ingameEnc.Items, obj.objectIndex))
					{
						break;
					}
					if(bMachineRunning)
					{
						CardMachineLogic.Current.AddSelection(side.ingameEnc.Items[obj.objectIndex]);
					}
					else
					{
						parent.CurrentCard = side.ingameEnc.Items[obj.objectIndex];
					}
				}
				break;
			}
		}
	}

	private void ProcessRandomSelectAction(PVP.CardItemsAction action)
	{
		// Objects that cannot be resolved are skipped; IsPlayingEffects is cleared only after
		// every resolvable entity has been added to the selection.
		foreach(PVP.GameObjectAction obj in action.selected_objects)
		{
			EntityInstance entity = FindEntityObject(obj);
			if(entity != null)
			{
				CardMachineLogic.Current.AddSelection(entity);
			}
		}

		parent.IsPlayingEffects = false;
	}

	private void ProcessSideAttackEvent(PVP.CardItemsAction action)
	{
		// Two objects are needed: index 0 is the attacker and index 1 the target, the order
		// SendEventSideAttack writes. Either may still resolve to null.
		if(action == null || !IsValidIndex(action.selected_objects, 1))
		{
			return;
		}
		EntityInstance attacker = FindEntityObject(action.selected_objects[0]);
		EntityInstance target = FindEntityObject(action.selected_objects[1]);
		parent.SideAttackEvent = new AttackEvent(attacker, target);
	}

	private void ProcessCardSummonEvent(PVP.DrawCardAction action)
	{
		CardActionSummon summon  = CardMachineLogic.Current.CurrentAction as CardActionSummon;
		// Here deckSlotId is an index into the running summon action's summonables, not a deck
		// slot.
		if(action == null || summon == null || !IsValidIndex(summon.summonables, action.deckSlotId))
		{
			return;
		}
		
		// Instance ids count up from -2000000 by m_summonCount. For example, the first summon gets
		// -2000000 and the next -1999999, so each summoned card gets a different id.
		CardInstance card =  summon.summonables[action.deckSlotId].CreateInstance(parent, -2000000 + parent.m_summonCount);
		parent.m_summonCount++;
		
		// Allies and encounters enter play, and locations join the shared location list; every
		// summoned card becomes the current card.
		if(card.asset.cardType == CardType.ALLY || card.asset.cardType == CardType.ENCOUNTER)
		{							
			parent.EnterIngame(card);
		}
		else if(card.asset.cardType == CardType.LOCATION)
		{
			CardGameLogic.Instance.location.Add(card);
		}

		parent.CurrentCard = card;	
	}

	private void ProcessChooseRandomAttTarget(PVP.DrawCardAction action)
	{
		CardAction cardAction = CardMachineLogic.Current.CurrentAction;
		
		SideType targetSide  = SideType.NONE;
		CardTarget target = CardTarget.NONE;
		AttType targetAtt = AttType.NONE;
		TimeScope targetModTimeScope = TimeScope.END_GAME;
		ModificationType targetModType =  ModificationType.VALUE_DELTA;
		float targetDelta  =  0;
		AttSign targetModSign =  AttSign.NONE;
		
		// A modification carries sign, time scope and type. The delta is the action's value for
		// the current card, negated unless the sign is POSITIVE; for example, a value of 3 with
		// NEGATIVE gives -3.
		if(cardAction as CardActionModAtt != null)
		{
			CardActionModAtt resetAction =  cardAction as CardActionModAtt;
			targetAtt = resetAction.targetAttribute;
			targetModSign = resetAction.modSign;
			targetDelta = (resetAction.modSign  ==  AttSign.POSITIVE ?  1.0f :-1.0f) *  resetAction.GetValue(CardMachineLogic.Current.CurrentCard);
			targetModTimeScope = resetAction.timeScope;
			targetModType = resetAction.typeModfication;
			target = resetAction.target;
			targetSide = resetAction.targetSide;
		}
		
		// A reset is applied as a zero delta that lasts until the end of the game.
		if(cardAction as CardActionResetAtt != null)
		{
			CardActionResetAtt resetAction =  cardAction as CardActionResetAtt;
			targetAtt = resetAction.targetAttribute;
			targetDelta = 0;
			targetModSign = 0;
			targetModTimeScope = TimeScope.END_GAME;
			targetModType = resetAction.modType;
			target = resetAction.target;
			targetSide = resetAction.targetSide;

		}	

		// The attribute chosen on the sending side arrives in deckSlotId and overrides the one
		// taken from the card action. Every entity in the machine's selection then gets the
		// modification.
		targetAtt = (AttType)action.deckSlotId;
		CardMachineLogic.Current.selection.ForEach(delegate (EntityInstance ei)
		{
			ei.AddAttrModfication(targetAtt, CardMachineLogic.Current.CurrentCard, cardAction, targetModTimeScope, targetModType, targetDelta);
		});
	}

	/// <summary>
	/// Returns null when the zone type matches no case or the index is out of range for the
	/// resolved side.
	/// </summary>
	private EntityInstance FindEntityObject(PVP.GameObjectAction obj)
	{
		EntityInstance entity = null;

		SideLogic side = parent;
		if(obj.mine==false)
		{
			side = CardGameLogic.Instance.GetOtherPlayer(parent);
		}
		switch(obj.objectType)
		{
			case PVP.GameObjectType.Type_Character:
			{
				if(IsValidIndex(side.characters.Items, obj.objectIndex))
				{
					entity = side.characters.Items[obj.objectIndex];
				}
			}
			break;

			case PVP.GameObjectType.Type_Hand:
			{
				if(IsValidIndex(side.hand.Items, obj.objectIndex))
				{
					entity = side.hand.Items[obj.objectIndex];
				}
			}
			break;

			case PVP.GameObjectType.Type_Ingame:
			{
				if(IsValidIndex(side.ingame.Items, obj.objectIndex))
				{
					entity = side.ingame.Items[obj.objectIndex];
				}
			}
			break;

			case PVP.GameObjectType.Type_IngameEnc:
			{
				if(IsValidIndex(side.ingameEnc.Items, obj.objectIndex))
				{
					entity = side.ingameEnc.Items[obj.objectIndex];
				}
			}
			break;

		}
		
		return entity;
	}

	private static bool IsValidIndex(System.Collections.ICollection items, int index)
	{
		// Accepts 0 through Count-1, for example 0..2 for three items; a null collection or a
		// negative index gives false.
		return items != null && index >= 0 && index < items.Count;
	}
}
