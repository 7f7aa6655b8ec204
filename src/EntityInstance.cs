/*
 * Models a game entity as a list of attributes plus a list of action costs. Turn, game, location
 * and card enter or exit events are forwarded to every attribute. Attribute changes go through
 * AddAttrModfication, which finds the attribute by type. Costs are merged by AddCost, checked by
 * CanPayCost and deducted from a payer entity by PayCost. Side lookups resolve CURRENT and OTHER
 * relative to this entity's side.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A cost charged at one moment against a payer entity, stored as an attribute type and an amount;
/// PayCost subtracts the amount from the payer.
/// </summary>
public class ActionCost
{
	public ActionCostPoint moment;
	public EntityInstance payerEntity;

	public AttValue attValue;

	public ActionCost(ActionCostPoint moment_, EntityInstance payerEntity_, AttType attType_, int value)
	{
		moment = moment_;
		payerEntity = payerEntity_;
		attValue = new AttValue();
		attValue.attType = attType_;
		attValue.value = value;
	}
}

// NOTE: although "CardInstance" is an EntityInstance, a player
// is also an entity.
public class EntityInstance : UIIdentifiable
{
	/// <summary>
	/// Each constructor takes the next value, so identities count up from zero; a CloneSim copy
	/// consumes one but then takes the source's identity.
	/// </summary>
	private static int identityNext = 0;
	private int identity;

	public PlayableType playableType;
	public SideLogic sideLogic;

	public List<AttributeInstance> attributes;

	private List<OnChangedEntityDelegate> onChangedEntityDelegates; // @Game Entity Changed Delegate
	public List<ActionCost> actionCosts;

	private bool destroyed;

	public EntityInstance(SideLogic sideLogic_, PlayableType playableType_)
	{
		sideLogic = sideLogic_;
		identity = identityNext;
		playableType = playableType_;
		attributes = new List<AttributeInstance>();
		actionCosts = new List<ActionCost>();
		onChangedEntityDelegates = new List<OnChangedEntityDelegate>();
		destroyed = false;
		identityNext ++;
	}

	/// <summary>
	/// Copies identity and side, and gives the copy its own clone of each attribute, built against
	/// the copy. Costs, listeners and the destroyed flag stay at the new instance's defaults.
	/// </summary>
	protected virtual void CopySimTo(EntityInstance copy)
	{
		copy.identity = identity;
		copy.sideLogic = sideLogic;
		copy.attributes = new List<AttributeInstance>(attributes.Count);
		for (int i=0;i<attributes.Count;i++)
		{
			copy.attributes.Add(attributes[i].CloneSim(copy));
		}
	}

	public virtual EntityInstance CloneSim()
	{
		EntityInstance ret = new EntityInstance(sideLogic, playableType);
		CopySimTo(ret);
		return ret;
	}

	public SideType SideType
	{
		get { return sideLogic == null ? SideType.NONE : sideLogic.SideType; }
	}

	public int Identity
	{
		get { return identity; }
	}

	public virtual string GetID()
	{
		Util.Assert(false);
		return "[NONE]";
	}

	// Functions //////////////////////////////////////////
	public AttributeInstance FindAttribute(AttType attType)
	{
		return attributes.Find(att => att.type == attType);
	}

	public void AddChangedDelegate(OnAttributeChangedDelegate onChanged)
	{
		attributes.ForEach(a => a.AddOnChangeDelegate(onChanged));
	}

	public void RemoveChangedDelegate(OnAttributeChangedDelegate onChanged)
	{
		attributes.ForEach(a => a.RemoveOnChangeDelegate(onChanged));
	}

	public void AddOnChangeDelegate(OnChangedEntityDelegate onChange) // @Game OnChangedEntityDelegate AddChange
	{
		Util.Assert(onChange != null && !onChangedEntityDelegates.Contains(onChange));
		onChangedEntityDelegates.Add(onChange);
	}

	public void RemoveChangeDelegate(OnChangedEntityDelegate onChange) // @Game OnChangedEntityDelegate RemoveChange
	{
		Util.Assert(onChange != null);
		onChangedEntityDelegates.Remove(onChange);
	}

	private void PingChanged() // @Game OnChangedEntityDelegate PingChanged
	{
		onChangedEntityDelegates.ForEach(ced => ced());
	}

	public virtual void OnTurnEnd()
	{
		attributes.ForEach(a => a.OnTurnEnd());

		// NOTE: stun unlasts after any time/turn changes
		AttributeInstance stunTTL = FindAttribute(AttType.STUN_TTL);
		// Runs after each attribute's own turn-end handling: a positive STUN_TTL drops by exactly
		// 1 per turn end, e.g. 2, then 1, then 0.
		if (stunTTL != null && stunTTL.Value > 0)
		{
			stunTTL.AddAttrModfication(null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -1);
		}
	}

	public void RemoveEffects(TimeScope timeScope)
	{
		attributes.ForEach(a => a.RemoveEffects(timeScope));
	}

	public virtual void OnGameEnd()
	{
		attributes.ForEach(a => a.OnGameEnd());
	}

	public virtual void OnEnterIngameCard(CardInstance card, SideType sideOwner)
	{
		attributes.ForEach(a => a.OnEnterIngameCard(card, sideOwner));
	}

	public virtual void OnExitIngameCard(CardInstance card, SideType sideOwner)
	{
		attributes.ForEach(a => a.OnExitIngameCard(card, sideOwner));
	}

	/// <summary>
	/// A missing attribute trips the assertion, and the modification is then skipped.
	/// </summary>
	public virtual void AddAttrModfication(AttType attType, object cause, CardAction cardAction, TimeScope timeScope, ModificationType modType, float parameter)
	{
		AttributeInstance attInst = FindAttribute(attType);
		Util.Assert(attInst != null, "EntityInstance " + identity + " doesn't have AttType." + attType);
		if (attInst != null)
		{
			attInst.AddAttrModfication(cause, cardAction, timeScope, modType, parameter);
		}
	}

	/// <summary>
	/// Returns the change the modification actually produced, measured before and after, e.g. 7
	/// then 5 gives -2; an entity without the attribute reports 0.
	/// </summary>
	public float AddAttrModficationChange(AttType attType, object cause, CardAction cardAction, TimeScope timeScope, ModificationType modType, float parameter)
	{
		AttributeInstance attInst = FindAttribute(attType);
		float valueBefore = attInst == null ? 0 : attInst.Value;

		AddAttrModfication(attType, cause, cardAction, timeScope, modType, parameter);

		float valueAfter = attInst == null ? 0 : attInst.Value;

		return valueAfter - valueBefore;
	}

	/// <summary>
	/// Sends a RESET modification to every attribute and clears costs and the destroyed flag;
	/// listeners registered on the entity remain.
	/// </summary>
	public virtual void Reset()
	{
		attributes.ForEach(a => a.AddAttrModfication(null, null, TimeScope.END_GAME, ModificationType.RESET, 0));
		actionCosts.Clear();
		destroyed = false;
	}

	/// <summary>
	/// CURRENT means this entity's side and OTHER its opponent; any other value is passed straight
	/// to the game logic.
	/// </summary>
	public SideLogic GetSideLogic(SideType sideType)
	{
		if (sideType == SideType.CURRENT) return sideLogic;
		if (sideType == SideType.OTHER) return CardGameLogic.Instance.GetSideLogicOther(sideLogic.SideType);
		return CardGameLogic.Instance.GetSideLogic(sideType);
	}

	/// <summary>
	/// Mirror of GetSideLogic: OTHER yields this entity's own side, CURRENT the opponent, and other
	/// values the opponent of that side.
	/// </summary>
	public SideLogic GetSideLogicOther(SideType sideType)
	{
		if (sideType == SideType.OTHER) return sideLogic;
		if (sideType == SideType.CURRENT) return CardGameLogic.Instance.GetSideLogicOther(sideLogic.SideType);
		return CardGameLogic.Instance.GetSideLogicOther(sideType);
	}

	// NOTE: this card is ready to take on a quest
	public virtual bool CanAttack(bool bInGameplay, bool bOnlyUsingAbility)
	{
		return false;
	}

	public virtual void OnEnterIngame()
	{
	}

	public virtual void OnExitIngame()
	{
	}

	public virtual bool IsAlive()
	{
		return !destroyed;
	}

	public virtual bool IsImmortal()
	{
		return false;
	}

	public bool IsActiveKind()
	{
		return FindAttribute(AttType.ATTACK) != null;
	}

	/// <summary>
	/// Costs with the same moment and attribute type merge into one entry, e.g. adding 2 then 3
	/// STRENGTH gives one cost of 5. The payer from the first call is kept.
	/// </summary>
	public void AddCost(ActionCostPoint moment, EntityInstance payerEntity, AttType attType, int attValue)
	{
		ActionCost ac = actionCosts.Find(a => a.moment == moment && a.attValue.attType == attType);
		if (ac == null)
		{
			ac = new ActionCost(moment, payerEntity, attType, 0);
			actionCosts.Add(ac);
		}
		ac.attValue.value += attValue;
		PingChanged();  // @Game
	}

	/// <summary>
	/// Amounts are passed negated, so a STRENGTH cost of 5 needs the payer's STRENGTH to be at
	/// least 5. In the base CanConsumeAttribute, other types, including RANDOM, always pass.
	/// </summary>
	public bool CanPayCost(ActionCostPoint moment)
	{
		foreach(ActionCost ac in actionCosts)
		{
			if (ac.moment != moment) continue;
			if (!ac.payerEntity.CanConsumeAttribute(ac.attValue.attType, -ac.attValue.value)) return false;
		}

		return true;
	}

	public SideLogic.ActionPayStatus PayCost(ActionCostPoint moment)
	{
		if (!CanPayCost(moment)) return SideLogic.ActionPayStatus.FAILED;

		List<System.Action> refunds = new List<System.Action>();
		foreach(ActionCost ac in actionCosts)
		{
			if (ac.moment != moment) continue;

			AttributeInstance attrInst = null;
			// A RANDOM cost picks one consumable stat on the payer, which is cast to
			// CharacterInstance. If none can cover the amount, this call's earlier deductions are
			// undone and payment fails.
			if (ac.attValue.attType == AttType.RANDOM)
			{
				AttType randomAttr = CardTools.ChooseRandomConsumableStatAttr(ac.payerEntity as CharacterInstance, -ac.attValue.value, true);
				if (randomAttr == AttType.NONE)
				{
					refunds.ForEach(refund => refund());
					return SideLogic.ActionPayStatus.FAILED;
				}

				attrInst = ac.payerEntity.FindAttribute(randomAttr);
			}
			else
			{
				attrInst = ac.payerEntity.FindAttribute(ac.attValue.attType);
			}

			Util.Assert(attrInst != null);
			float change = ac.payerEntity.AddAttrModficationChange(attrInst.type, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -ac.attValue.value);
			// The refund reverses the measured change rather than the requested amount, so it
			// undoes exactly what was applied.
			refunds.Add(() => ac.payerEntity.AddAttrModfication(attrInst.type, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -change));
		}

		return SideLogic.ActionPayStatus.SUCCESS;
	}

	public void OnChangeLocation(CardInstance oldLocation, CardInstance newLocation)
	{
		attributes.ForEach(a => a.OnChangeLocation(oldLocation, newLocation));
	}

	public void MarkDestroyed()
	{
		Util.Assert(playableType == PlayableType.CARD);
		if (playableType == PlayableType.CARD) destroyed = true;
	}

	public virtual string GetDisplayName()
	{
		return "[NONE]";
	}

	/// <summary>
	/// Only STRENGTH, DEXTERITY and WISDOM are checked, and the value plus the negative amount must
	/// stay at or above zero. For example, 3 with -3 passes and 3 with -4 fails. A missing stat
	/// fails; any other type passes.
	/// </summary>
	public virtual bool CanConsumeAttribute(AttType attType, float consumeValue)
	{
		if (attType == AttType.STRENGTH || attType == AttType.DEXTERITY || attType == AttType.WISDOM)
		{
			AttributeInstance attr = FindAttribute(attType);
			return attr != null && attr.Value + consumeValue >= 0;
		}
		return true;
	}

	public bool HasPositiveAttribute(AttType attType)
	{
		AttributeInstance attr = FindAttribute(attType);
		return attr != null && attr.Value > 0;
	}

	public bool HasDrain()
	{
		return HasPositiveAttribute(AttType.DRAIN);
	}
}
