/*
 * Asset for ally cards, which are displayed as followers. CreateInstance extends the base instance
 * with attack, health, stun, armor and lethal attributes taken from the max fields. PopulateHelper
 * and SetStats copy those fields to and from the card helper used for JSON, with the booleans
 * stored as 0 or 1.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "CardAllyAsset", menuName = "CardGame/Cards/CardAllyAsset", order = 1)]
public class CardAllyAsset : CardAsset
{
	[Tooltip("Damage")]
	public int fearMax = 3;

	[Tooltip("Health")]
	public int moralMax = 3;

	[Tooltip("Armor")]
	public int armorMax;

	[Tooltip("Can Attack the turn it entered game")]
	public bool hasQuickness;

	[Tooltip("Kills every enemy it touches; Can be obtained from Buff.")]
	public bool isLethal;

	public CardAllyAsset()
	{
		this.cardType = CardType.ALLY;
	}

	public override AttType GetLifeAtt()
	{
		return AttType.HEALTH;
	}

	public override CardInstance CreateInstance(SideLogic sideLogic, int slotId)
	{
		CardInstance cardInstance = base.CreateInstance(sideLogic, slotId);
		// fearMax becomes ATTACK and moralMax becomes HEALTH; HEALTH alone passes its amount in
		// both of the first two numeric arguments, where the others pass -1.
		cardInstance.attributes.Add(new AttributeInstance(AttType.ATTACK, this.fearMax, -1, -1, cardInstance));
		cardInstance.attributes.Add(new AttributeInstance(AttType.HEALTH, this.moralMax, this.moralMax, -1, cardInstance));
		// STUN_TTL starts at 0 only for a quick card that was not summoned and at 1 otherwise, so
		// a summoned quick card still gets 1.
		cardInstance.attributes.Add(new AttributeInstance(AttType.STUN_TTL, (!(this.hasQuickness && !cardInstance.WasSummoned())) ? 1 : 0, -1, -1, cardInstance));
		cardInstance.attributes.Add(new AttributeInstance(AttType.ARMOR, this.armorMax, -1, -1, cardInstance));
		cardInstance.attributes.Add(new AttributeInstance(AttType.LETHAL, (!this.isLethal) ? 0 : 1, 1, -1, cardInstance));
		return cardInstance;
	}

	public override void PopulateHelper(CardAsset.Helper help)
	{
		CardAsset.HelperCard helperCard = help as CardAsset.HelperCard;
		base.PopulateHelper(helperCard);
		helperCard.fear = this.fearMax;
		helperCard.morale = this.moralMax;
		helperCard.armor = this.armorMax;
		helperCard.quickness = ((!this.hasQuickness) ? 0 : 1);
		helperCard.lethal = ((!this.isLethal) ? 0 : 1);
		helperCard.drain = ((!this.hasDrain) ? 0 : 1);
		helperCard.subtype = this.cardSubType;
	}

	protected override void SetStats(CardAsset.Helper help)
	{
		// help must be a HelperCard; any nonzero flag reads back as true.
		CardAsset.HelperCard helperCard = help as CardAsset.HelperCard;
		base.SetStats(helperCard);
		this.fearMax = helperCard.fear;
		this.moralMax = helperCard.morale;
		this.armorMax = helperCard.armor;
		this.hasQuickness = (helperCard.quickness != 0);
		this.isLethal = (helperCard.lethal != 0);
		this.hasDrain = (helperCard.drain != 0);
		this.cardSubType = helperCard.subtype;
	}
}
