/*
 * Defines a character card asset with stat maxima, a lethal flag and two face resource paths.
 * CreateInstance builds a CharacterInstance from it. PopulateHelper and SetStats copy the same
 * fields to and from a HelperAbility in mirror order, each also invoking the base class for its
 * own fields.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "CharacterAsset", menuName = "CardGame/Character/CharacterAsset", order = 3)]
public class CharacterAsset : CardAsset
{
	public int brawnMax;
	public int agilityMax;
	public int wisdomMax;
	public int moralMax;
	public int armorMax;
	public bool isLethal;

	[HideInInspector] public ResourceHeroAbility abilityResource = new ResourceHeroAbility();
	[HideInInspector] public ResourceHeroBackground backgroundResource = new ResourceHeroBackground();


	public CharacterAsset() : base()
	{
		cardType = CardType.ABILITY;
	}

	public override AttType GetLifeAtt()
	{
		return AttType.HEALTH;
	}

	public override CardInstance CreateInstance(SideLogic sideLogic, int slotId)
	{
		CharacterInstance ret = new CharacterInstance(sideLogic);
		ret.asset = this;
		ret.slotId = -1;  // char card isn't mounted in a battle slot
		// SetupWith receives the game asset's maxStats, read through the game logic singleton, so
		// that singleton must exist when instances are created.
		ret.SetupWith(this, CardGameLogic.Instance.CardGameAsset.maxStats);

		return ret;
	}

	public override void PopulateHelper(Helper help)
	{
		HelperAbility har = help as HelperAbility;
		base.PopulateHelper(har);

		har.strength = brawnMax;
		har.agility = agilityMax;
		har.wisdom = wisdomMax;
		har.morale = moralMax;

		har.backgroundFacePath = backgroundResource.path;
		har.abilityFacePath = abilityResource.path;
		har.armor = armorMax;
		// The flag travels as an int, 1 for lethal and 0 otherwise; SetStats reads any nonzero
		// value as lethal.
		har.lethal = isLethal ? 1 : 0;
	}

	protected override void SetStats(Helper help)
	{
		HelperAbility har = help as HelperAbility;
		har.type = CardType.ABILITY;

		base.SetStats(har);

		brawnMax = har.strength;
		agilityMax = har.agility;
		wisdomMax = har.wisdom;
		moralMax = har.morale;

		backgroundResource.path = har.backgroundFacePath;
		abilityResource.path = har.abilityFacePath;
		armorMax = har.armor;
		isLethal = har.lethal != 0;
	}
}
