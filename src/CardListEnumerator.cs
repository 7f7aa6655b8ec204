/*
 * Walks a CardListEntity by index, skipping cards that fail the type filter, and stays valid
 * across removals by listening to the owner's remove delegates. It registers in its constructor
 * and unregisters in Dispose, so it must be disposed, as foreach does, to stop listening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardListEnumerator : IEnumerator<CardInstance>
{
	[Serializable]
	public enum FilterCardType
	{
		NONE = -1,
		ENCOUNTERS = 0,
		ALLIES = 1,
		ALL = 2
	}

	CardListEnumerator.FilterCardType m_filterCardType;
	
	int m_index;
	CardListEntity m_owner;

	public CardListEnumerator(CardListEntity owner, CardListEnumerator.FilterCardType filterCardType)
	{
		Util.Assert(owner != null);
		m_filterCardType = filterCardType;
		m_index = -1;
		m_ended = false;
		m_owner = owner;
		m_owner.removeDelegates.Add(OnRemoveCardItem);
		m_owner.addDelegates.Add(OnAddCardItem);
	}

	bool m_ended;

	/// <summary>
	/// A removal at or before the current index shifts it down one, so the next MoveNext lands on
	/// the following card. Example: at 2, removing 1 gives 1; MoveNext moves to 2.
	/// </summary>
	void OnRemoveCardItem(int index)
	{
		if (index <= m_index)
		{
			--m_index;
        }
		m_ended = m_index >= m_owner.Count;
	}

	void OnAddCardItem(CardInstance cardInst)
	{
	}

	bool IsUsable(CardInstance cardInst)
	{
		return	(m_filterCardType == CardListEnumerator.FilterCardType.ALL)
			||	(m_filterCardType == CardListEnumerator.FilterCardType.ALLIES && cardInst.asset.cardType == CardType.ALLY)
			||	(m_filterCardType == FilterCardType.ENCOUNTERS && cardInst.asset.cardType == CardType.ENCOUNTER);
	}

	/// <summary>
	/// Skips cards failing IsUsable; once the end is reached, later calls keep returning false.
	/// </summary>
	public bool MoveNext()
	{
		if (m_ended)
		{
			return false;
		}
		++m_index;
		while (m_index < m_owner.Count && !IsUsable(m_owner[m_index]))
		{
			++m_index;
		}
		m_ended = m_index >= m_owner.Count;
		return !m_ended;
	}
	
	public void Reset()
	{
		Util.WarnIllegal();
	}
	
	public void Dispose()
	{
		m_owner.removeDelegates.Remove(OnRemoveCardItem);
		m_owner.addDelegates.Remove(OnAddCardItem);
	}
	
	public CardInstance Current
	{
		get
		{
			if (m_ended)
			{
				return null;
			}
			Util.Assert(m_index >= 0 && m_index < m_owner.Count && IsUsable(m_owner[m_index]));
			return m_owner[m_index];
		}
	}
	
	public bool AtEnd()
	{
		return m_owner.Count == 0 || m_index >= m_owner.Count;
	}

	object System.Collections.IEnumerator.Current
	{
		get { return Current; }
	}
}
