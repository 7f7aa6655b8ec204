using System;

[Serializable]
public enum AttType
{
	NONE = -1,
	HEALTH = 0,
	STRENGTH = 1,
	DEXTERITY = 2,
	WISDOM = 3,
	/// <summary>
	/// Value 4 is skipped; ALL and RANDOM are grouping values rather than single attributes, and
	/// neither covers MANA.
	/// </summary>
	ALL = 5, // for convenience - all base attributes (no mana)
	RANDOM = 6, // for convenience - single base attribute, random selection
	MANA = 7,
	/// <summary>
	/// Special kinds sit in numbered bands (100, 200, 300) apart from the base attributes, so new
	/// ones should keep to their band.
	/// </summary>
	CHARGES_ENC = 100, // for special encounter actions, like Kralizec, Dark Star. Used to be MeteorDeathRayAction
	ATTACK = 200, // for attack action
	ATTACK_AND_HEALTH = 201, // for change both attack and health action
	STUN_TTL = 300, // for stun effect
	ARMOR = 301, // for armor effect
	LETHAL = 302, // for lethal effect
	DRAIN = 303 // for drain effect
}
