/*
 * Shows a row of icons on an in-game card, one for each special effect the card has. The data
 * class carries a sprite, and the list item puts that sprite on its sprite mesh.
 * CardIngameSpecialEffectView rebuilds effects_list in Refresh from the instance's attributes, the
 * asset's action points and the drain flags. Each effect's sprite is looked up in the
 * inspector-set effects list. Setup stores the sources and, when no asset is passed, takes it from
 * the list item or else from the instance.
 */
using UnityEngine;
using System.Collections.Generic;

/// Contains a list of effects, specific for ingame card views

public class CardIngameSpecialEffectListItemData : Gfx2DListItemData
{
	public Sprite sprite;
	public CardIngameSpecialEffectListItemData(Sprite spr)
	{
		sprite = spr;
	}
}

public class CardIngameSpecialEffectListItem : Gfx2DListItem
{
	public override void SetItem(Gfx2DListItemData itemData)
	{
		// Expects CardIngameSpecialEffectListItemData; any other data type yields null from the
		// cast.
		var data = itemData as CardIngameSpecialEffectListItemData;
		GetComponent<Gfx2DMesh_Sprite>().SetSprite(data.sprite);
	}
}

public class CardIngameSpecialEffectView : MonoBehaviour
{
	public enum EffectType
	{
		Armor = 0,
		Lethal = 1,
		Drain = 2,
		Retreat = 3,
		StartTurn = 4,
		EndTurn = 5,
	}

	[System.Serializable]
	public class EffectDefinition
	{
		public EffectType type;
		public Sprite sprite;
	}
		
	public Gfx2DListCtrlLite effects_list;

	[Header("Effects definition")]
	public List<EffectDefinition> effects = new List<EffectDefinition>();

	CardAsset cardAsset;
	CardInstance cardInst;
	CardListItem cardListItem;

	public void Setup(CardListItem cardListItem_, CardInstance cardInst_, CardAsset cardAsset_)
	{
		cardListItem = cardListItem_;
		cardInst = cardInst_;
		cardAsset = cardAsset_;

		if (cardAsset == null)
		{
			if (cardListItem != null)
				cardAsset = (cardListItem.data as CardListItemData).cardInst.asset;
			else if (cardInst != null)
				cardAsset = cardInst.asset;
		}
		
		Refresh(false);
	}

	void AddEffectToList(EffectType _type)
	{
		// The first definition of the type is used; a type with no definition adds no icon.
		EffectDefinition ed = effects.Find((EffectDefinition x) => { return x.type == _type; });
		if (ed != null)
		{
			effects_list.AddItem(new CardIngameSpecialEffectListItemData(ed.sprite), false);
		}
	}


	public void Refresh(bool bRefreshLayout)
	{
		// Icons are added in a fixed order: Lethal, Armor, Retreat, StartTurn, EndTurn, Drain;
		// each AddItem skips the layout, so it is refreshed once at the end when requested.
		effects_list.Clear();

		if (cardInst != null && cardInst.HasPositiveAttribute(AttType.LETHAL))
		{
			AddEffectToList(EffectType.Lethal);
		}

		if (cardInst != null && cardInst.HasPositiveAttribute(AttType.ARMOR))
		{
			AddEffectToList(EffectType.Armor);
		}
		    
		if (cardAsset != null && cardAsset.HasActionPoint(ActionPoint.WHEN_DESTROYED))
		{
			AddEffectToList(EffectType.Retreat);
		}

		if (cardAsset != null && cardAsset.HasActionPoint(ActionPoint.START_TURN))
		{
			AddEffectToList(EffectType.StartTurn);
		}

		if (cardAsset != null && cardAsset.HasActionPoint(ActionPoint.END_TURN))
		{
			AddEffectToList(EffectType.EndTurn);
		}

		// Drain adds one icon even if both the asset and the instance report it.
		if ((cardAsset != null && cardAsset.hasDrain) || (cardInst != null && cardInst.HasDrain()))
		{
			AddEffectToList(EffectType.Drain);
		}

		if (bRefreshLayout)
		{
			GetComponent<Gfx2DRect>().RefreshLayout();
		}
	}
}
