/*
 * Each added entity goes into the list for its runtime type. The combined view is rebuilt from the
 * three lists on every read, so the indexer, ForEach and TrueForAll each see the selection as it
 * stands at that call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The targets chosen for one card action: characters, then cards, then sides. Index i and
/// AsEntityList follow that order.
/// </summary>
public class CardActionSelection
{
	public List<CharacterInstance> targetCharacters = new List<CharacterInstance>();
	public List<CardInstance> targetCards = new List<CardInstance>();
	public List<SideInstance> targetSides = new List<SideInstance>();

	public void AddSelection(EntityInstance entInst)
	{
		Util.Assert(entInst != null);
		// An entity of none of the three types is warned about and dropped, so Count does not
		// grow.
		if (entInst is CharacterInstance)
		{
			targetCharacters.Add(entInst as CharacterInstance);
		}
		else if (entInst is CardInstance)
		{
			targetCards.Add(entInst as CardInstance);
		}
		else if (entInst is SideInstance)
		{
			targetSides.Add(entInst as SideInstance);
		}
		else
		{
			Util.WarnIllegal();
		}
	}

	public void AddSelectionRange<T>(IEnumerable<T> entInsts) where T : EntityInstance
	{
		foreach (T entInst in entInsts)
		{
			AddSelection(entInst);
		}
	}

	/// <summary>
	/// For the two lists of other types the cast yields null, and their Remove finds nothing. Only
	/// the first copy is taken out, and AddSelection allows duplicates.
	/// </summary>
	public void Remove(EntityInstance entInst)
	{
		targetCharacters.Remove(entInst as CharacterInstance);
		targetCards.Remove(entInst as CardInstance);
		targetSides.Remove(entInst as SideInstance);
	}

	public List<EntityInstance> AsEntityList()
	{
		List<EntityInstance> list = new List<EntityInstance>(Count);
		list.AddRange(targetCharacters);
		list.AddRange(targetCards);
		list.AddRange(targetSides);
		return list;
	}

	public int Count
	{
		get { return targetCharacters.Count + targetCards.Count + targetSides.Count; }
	}

	/// <summary>
	/// Builds the whole list on each access. With one character and two cards, index 1 is the first
	/// card and index 3 is out of range.
	/// </summary>
	public EntityInstance this[int index]
	{
		get { return AsEntityList()[index]; }
	}

	public bool IsEmpty()
	{
		return Count == 0;
	}

	/// <summary>
	/// A selection is done once it holds a target.
	/// </summary>
	public bool IsDone()
	{
		return !IsEmpty();
	}

	public void ForEach(Action<EntityInstance> action)
	{
		AsEntityList().ForEach(action);
	}

	public bool TrueForAll(Predicate<EntityInstance> match)
	{
		return AsEntityList().TrueForAll(match);
	}
}
