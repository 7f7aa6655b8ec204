/*
 * Maps enum values, and card action class names, to a sprite and a display string set up on an
 * asset. EnumRepr does the lookup over a list of tuples. The Serializable pairs below close it
 * over one key type each. CardRepresentation holds one such table per key type and routes each
 * request by the key's runtime type.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnumReprTuple<T>
{
	public T item;
	public Sprite view;
	public string humanReadable;
}

/// <summary>
/// T is the stored tuple type and Q its key, so each closed subclass below fixes both at once.
/// </summary>
public class EnumRepr<T, Q> where T: EnumReprTuple<Q>
{
	public List<T> repr;

	public Sprite FindView(Q q)
	{
		// Find compares keys with Equals and returns the first match, so with duplicate keys the
		// earliest entry wins; a missing key yields null.
		EnumReprTuple<Q> ert = repr.Find(re => re.item.Equals(q));
		return ert == null ? null : ert.view;
	}

	public string FindHumanReadable(Q q)
	{
		EnumReprTuple<Q> ert = repr.Find(re => re.item.Equals(q));
		// Unlike FindView, a missing key here yields an empty string, not null.
		return ert == null ? string.Empty : ert.humanReadable;
	}
}

[System.Serializable]
public class EnumReprTuple_AttType : EnumReprTuple<AttType> {}

[System.Serializable]
public class EnumRepr_AttType : EnumRepr<EnumReprTuple_AttType, AttType> {}

[System.Serializable]
public class EnumReprTuple_SideType : EnumReprTuple<SideType> {}

[System.Serializable]
public class EnumRepr_SideType : EnumRepr<EnumReprTuple_SideType, SideType> {}

[System.Serializable]
public class EnumReprTuple_CardTarget : EnumReprTuple<CardTarget> {}

[System.Serializable]
public class EnumRepr_CardTarget : EnumRepr<EnumReprTuple_CardTarget, CardTarget> {}

[System.Serializable]
public class EnumReprTuple_CardType : EnumReprTuple<CardType> {}

[System.Serializable]
public class EnumRepr_CardType : EnumRepr<EnumReprTuple_CardType, CardType> {}

[System.Serializable]
public class EnumReprTuple_ChooseType : EnumReprTuple<ChooseType> {}

[System.Serializable]
public class EnumRepr_ChooseType : EnumRepr<EnumReprTuple_ChooseType, ChooseType> {}

[System.Serializable]
public class EnumReprTuple_TimeScope : EnumReprTuple<TimeScope> {}

[System.Serializable]
public class EnumRepr_TimeScope : EnumRepr<EnumReprTuple_TimeScope, TimeScope> {}

/// <summary>
/// This table is keyed by string rather than an enum; FindRepr(Type) looks card action class names
/// up in it.
/// </summary>
[System.Serializable]
public class EnumReprTuple_CardActionType : EnumReprTuple<string> {}

[System.Serializable]
public class EnumRepr_CardActionType : EnumRepr<EnumReprTuple_CardActionType, string> {}

[System.Serializable]
public class EnumReprTuple_ActionPoint : EnumReprTuple<ActionPoint> {}

[System.Serializable]
public class EnumRepr_ActionPoint : EnumRepr<EnumReprTuple_ActionPoint, ActionPoint> {}

[System.Serializable]
public class EnumReprTuple_AttSign : EnumReprTuple<AttSign> {}

[System.Serializable]
public class EnumRepr_AttSign : EnumRepr<EnumReprTuple_AttSign, AttSign> {}

[System.Serializable]
public class EnumReprTuple_Rarity : EnumReprTuple<Rarity> {}

[System.Serializable]
public class EnumRepr_Rarity : EnumRepr<EnumReprTuple_Rarity, Rarity> {}

[System.Serializable]
public class CardRepresentation
{
	public EnumRepr_AttType attType;
	public EnumRepr_SideType sideType;
	public EnumRepr_CardTarget cardTarget;
	public EnumRepr_CardType cardType;
	public EnumRepr_ChooseType chooseType;
	public EnumRepr_TimeScope timeScope;
	public EnumRepr_CardActionType cardActionType;
	public EnumRepr_ActionPoint actionPoint;
	public EnumRepr_AttSign attSign;
	public EnumRepr_Rarity rarity;

	public Sprite defeatTargetIntroduce;

	/// <summary>
	/// Dispatches on the exact runtime type. The value is converted to its integer and cast back to
	/// the matching enum before lookup, e.g. a Rarity value goes to the rarity table. Any type not
	/// listed, including string keys for card actions, returns null.
	/// </summary>
	public Sprite FindRepr<T>(T itemEnum) where T: System.IConvertible
	{
		if (itemEnum.GetType() == typeof(AttType)) return attType.FindView((AttType)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(SideType)) return sideType.FindView((SideType)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(CardTarget)) return cardTarget.FindView((CardTarget)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(CardType)) return cardType.FindView((CardType)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(ChooseType)) return chooseType.FindView((ChooseType)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(TimeScope)) return timeScope.FindView((TimeScope)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(ActionPoint)) return actionPoint.FindView((ActionPoint)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(AttSign)) return attSign.FindView((AttSign)itemEnum.ToInt32(null));
		if (itemEnum.GetType() == typeof(Rarity)) return rarity.FindView((Rarity)itemEnum.ToInt32(null));
		return null;
	}

	public string FindAttTypeName(AttType attType_)
	{
		return attType.FindHumanReadable(attType_);
	}

	public string FindCardTarget(CardTarget cardTarget_)
	{
		return cardTarget.FindHumanReadable(cardTarget_);
	}

	public Sprite FindRepr(System.Type type)
	{
		// Only strict subclasses of CardAction are looked up; CardAction itself returns null. The
		// key is the type's short Name, without namespace.
		if (!type.IsSubclassOf(typeof(CardAction))) return null;
		return cardActionType.FindView(type.Name);
	}
}
