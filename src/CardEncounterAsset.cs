/*
 * Asset for encounter cards, which are displayed as support. Its instances carry a CHARGES_ENC
 * attribute seeded from chargesMax, which GetLifeAtt names as the card's life attribute. Charges
 * and the indestructible flag round-trip through the card helper, with the flag stored as 0 or 1.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "CardEncounterAsset", menuName = "CardGame/Cards/CardEncounterAsset", order = 1)]
public class CardEncounterAsset : CardAsset
{
	public bool isIndestructible;

	public int chargesMax = 3;

	public CardEncounterAsset()
	{
		this.cardType = CardType.ENCOUNTER;
	}

	public override AttType GetLifeAtt()
	{
		return AttType.CHARGES_ENC;
	}

	public override CardInstance CreateInstance(SideLogic sideLogic, int slotId)
	{
		CardInstance cardInstance = base.CreateInstance(sideLogic, slotId);
		cardInstance.attributes.Add(new AttributeInstance(AttType.CHARGES_ENC, this.chargesMax, -1, -1, cardInstance));
		return cardInstance;
	}

	public override void PopulateHelper(CardAsset.Helper help)
	{
		CardAsset.HelperCard helperCard = help as CardAsset.HelperCard;
		base.PopulateHelper(helperCard);
		helperCard.charges = this.chargesMax;
		helperCard.indistructable = ((!this.isIndestructible) ? 0 : 1);
	}

	protected override void SetStats(CardAsset.Helper help)
	{
		// help must be a HelperCard; any nonzero indistructable reads back as true.
		CardAsset.HelperCard helperCard = help as CardAsset.HelperCard;
		base.SetStats(helperCard);
		this.chargesMax = helperCard.charges;
		this.isIndestructible = (helperCard.indistructable != 0);
	}
}
