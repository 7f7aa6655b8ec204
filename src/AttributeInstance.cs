using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One attribute of an entity (health, a stat, mana, stun...). Built as (type, value, max, ttl,
/// owner); a max below 0 means the value has no upper bound. Every modification is recorded with its
/// time scope, so RemoveEffects can take back exactly what a scope added: END_TURN at the turn end,
/// WHILE_CARD_INGAME when the causing card leaves play, END_GAME_BY_LOCATION when the causing
/// location is replaced, END_GAME at the game end. RESET puts back the starting value and max and
/// forgets every modification.
/// </summary>
public class AttributeInstance
{
	private class Modification
	{
		public object cause;
		public CardAction cardAction;
		public TimeScope timeScope;
		public int valueDelta;
		public int maxDelta;
	}

	public AttType type;

	private int value;
	private int max;
	private int baseValue;
	private int baseMax;
	private int ttl;
	private EntityInstance owner;

	private List<Modification> modifications = new List<Modification>();
	private List<OnAttributeChangedDelegate> onChangeDelegates = new List<OnAttributeChangedDelegate>();

	public AttributeInstance(AttType type_, int value_, int max_, int ttl_, EntityInstance owner_)
	{
		type = type_;
		value = baseValue = value_;
		max = baseMax = max_;
		ttl = ttl_;
		owner = owner_;
	}

	public int Value
	{
		get { return value; }
	}

	public int MaxValue
	{
		get { return max; }
	}

	/// <summary>
	/// The value has run down to nothing: for health, the owner is dead.
	/// </summary>
	public bool AtLimit()
	{
		return value <= 0;
	}

	/// <summary>
	/// A copy for the bot simulation, owned by owner_: same values and recorded modifications, no
	/// change listeners.
	/// </summary>
	public AttributeInstance CloneSim(EntityInstance owner_)
	{
		AttributeInstance copy = new AttributeInstance(type, baseValue, baseMax, ttl, owner_);
		copy.value = value;
		copy.max = max;
		copy.modifications.AddRange(modifications);
		return copy;
	}

	public void AddOnChangeDelegate(OnAttributeChangedDelegate onChange)
	{
		if (!onChangeDelegates.Contains(onChange))
		{
			onChangeDelegates.Add(onChange);
		}
	}

	public void RemoveOnChangeDelegate(OnAttributeChangedDelegate onChange)
	{
		onChangeDelegates.Remove(onChange);
	}

	private int Clamp(int v)
	{
		v = Mathf.Max(v, 0);
		return max >= 0 ? Mathf.Min(v, max) : v;
	}

	/// <summary>
	/// VALUE_DELTA keeps the value between 0 and max, VALUE_DELTA_NOBOUND does not. MAX_VALUE_DELTA
	/// moves the max (the value follows it down), VALUE_AND_MAX_DELTA moves both. RESET_MAX fills
	/// the value up to the max.
	/// </summary>
	public void AddAttrModfication(object cause, CardAction cardAction, TimeScope timeScope, ModificationType modType, float parameter)
	{
		int oldValue = value;
		int oldMax = max;
		int delta = Mathf.RoundToInt(parameter);

		switch (modType)
		{
		case ModificationType.VALUE_DELTA:
			value = Clamp(value + delta);
			break;
		case ModificationType.VALUE_DELTA_NOBOUND:
			value += delta;
			break;
		case ModificationType.MAX_VALUE_DELTA:
			if (max >= 0)
			{
				max = Mathf.Max(max + delta, 0);
				value = Clamp(value);
			}
			break;
		case ModificationType.VALUE_AND_MAX_DELTA:
			if (max >= 0)
			{
				max = Mathf.Max(max + delta, 0);
			}
			value = Clamp(value + delta);
			break;
		case ModificationType.RESET:
			value = baseValue;
			max = baseMax;
			modifications.Clear();
			break;
		case ModificationType.RESET_MAX:
			if (max >= 0)
			{
				value = max;
			}
			break;
		default:
			Util.WarnIllegal();
			break;
		}

		if (modType != ModificationType.RESET && timeScope != TimeScope.NONE && (value != oldValue || max != oldMax))
		{
			modifications.Add(new Modification { cause = cause, cardAction = cardAction, timeScope = timeScope, valueDelta = value - oldValue, maxDelta = max - oldMax });
		}

		NotifyChange(oldValue, modType);
	}

	private void NotifyChange(int oldValue, ModificationType modType)
	{
		if (value != oldValue)
		{
			onChangeDelegates.ForEach(d => d(this, value - oldValue, oldValue, modType));
		}
	}

	private void RemoveModifications(System.Predicate<Modification> match)
	{
		int oldValue = value;
		List<Modification> removed = modifications.FindAll(match);
		foreach (Modification m in removed)
		{
			if (max >= 0)
			{
				max = Mathf.Max(max - m.maxDelta, 0);
			}
			value = Clamp(value - m.valueDelta);
			modifications.Remove(m);
		}
		NotifyChange(oldValue, ModificationType.VALUE_DELTA);
	}

	public void RemoveEffects(TimeScope timeScope)
	{
		RemoveModifications(m => m.timeScope == timeScope);
	}

	public void OnTurnEnd()
	{
		RemoveEffects(TimeScope.END_TURN);
	}

	public void OnGameEnd()
	{
		RemoveEffects(TimeScope.END_GAME);
	}

	public void OnEnterIngameCard(CardInstance card, SideType sideOwner)
	{
		// Entering play starts no effect by itself; card actions add them.
	}

	public void OnExitIngameCard(CardInstance card, SideType sideOwner)
	{
		RemoveModifications(m => m.timeScope == TimeScope.WHILE_CARD_INGAME && ReferenceEquals(m.cause, card));
	}

	public void OnChangeLocation(CardInstance oldLocation, CardInstance newLocation)
	{
		RemoveModifications(m => m.timeScope == TimeScope.END_GAME_BY_LOCATION && ReferenceEquals(m.cause, oldLocation));
	}
}
