/*
 * Card action that lists the cards to summon by name. The summonables property resolves each name
 * through the card manager into a new list on every read, and equality compares the name lists in
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CardActionSummon : CardAction
{
	public List<string> summonables_names;

	public CardActionSummon()
	{
	}

	/// <summary>
	/// A name that resolves to nothing trips the assert and is left out, so the result can be
	/// shorter than summonables_names; a null name list throws on Count.
	/// </summary>
	public List<CardAsset> summonables
	{
		get
		{
			List<CardAsset> list = new List<CardAsset>(this.summonables_names.Count);
			for (int i = 0; i < this.summonables_names.Count; i++)
			{
				CardAsset cardAsset = CardManager.Instance.FindAvailableCardByName(this.summonables_names[i]);
				Util.Assert(cardAsset != null);
				if (cardAsset != null)
				{
					list.Add(cardAsset);
				}
			}
			return list;
		}
	}

	public override bool Equals(CardAction otherCardAction)
	{
		CardActionSummon cardActionSummon = otherCardAction as CardActionSummon;
		if (cardActionSummon == null)
		{
			return false;
		}
		if (!base.Equals(cardActionSummon))
		{
			return false;
		}
		// A null list on this side matches anything, while a non-null list needs a non-null list
		// of equal length with the same name at each index.
		if (this.summonables_names != null)
		{
			if (cardActionSummon.summonables_names != null)
			{
				if (this.summonables_names.Count != cardActionSummon.summonables_names.Count)
				{
					return false;
				}
				for (int i = 0; i < this.summonables_names.Count; i++)
				{
					if (this.summonables_names[i] != cardActionSummon.summonables_names[i])
					{
						return false;
					}
				}
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	public override ActionNature GetNature(CardInstance cardInst)
	{
		return ActionNature.NEUTRAL;
	}
}
