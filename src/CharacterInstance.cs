/*
 * Character card instance with a health attribute (moral) and optional strength, dexterity and
 * wisdom attributes, each also stored in the shared attributes list. SetupWith builds them from
 * the asset, adding the player's ability upgrades and level gates for non-bot sides.
 * specific_except_fear holds the existing stat attributes so that an ALL modification reaches each
 * of them. CopySimTo re-links these fields to the copy's own attribute objects, found by type, for
 * simulation clones.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterInstance : CardInstance {
	public AttributeInstance moral;
	public AttributeInstance brawn;
	public AttributeInstance agility;
	public AttributeInstance wisdom;

	/// <summary>
	/// Holds only the non-null strength, dexterity and wisdom attributes, in that order. Health is
	/// never in it.
	/// </summary>
	private List<AttributeInstance> specific_except_fear;

	public CharacterInstance(SideLogic sideLogic_) : base(sideLogic_) {
		playableType = PlayableType.CHARACTER;
	}

	/// <summary>
	/// The base copy runs first so that FindAttribute can resolve each field on the copy's own
	/// attributes rather than sharing the original's. A missing stat stays null and is left out of
	/// the list.
	/// </summary>
	protected override void CopySimTo(EntityInstance copy) {
		base.CopySimTo(copy);
		CharacterInstance cc = copy as CharacterInstance;
		Util.Assert(cc != null);
		cc.specific_except_fear = new List<AttributeInstance>(3);
		cc.moral = cc.FindAttribute(moral.type);
		cc.brawn = brawn == null ? null : cc.FindAttribute(brawn.type);
		if (cc.brawn != null) {
			cc.specific_except_fear.Add(cc.brawn);
		}
		cc.agility = agility == null ? null : cc.FindAttribute(agility.type);
		if (cc.agility != null) {
			cc.specific_except_fear.Add(cc.agility);
		}
		cc.wisdom = wisdom == null ? null : cc.FindAttribute(wisdom.type);
		if (cc.wisdom != null) {
			cc.specific_except_fear.Add(cc.wisdom);
		}
	}

	public override EntityInstance CloneSim() {
		// Created with a null SideLogic. The copy gets its state only through CopySimTo.
		CharacterInstance copy = new CharacterInstance(null);
		CopySimTo(copy);
		return copy;
	}

	/// <summary>
	/// Health is always set up. A bot gets a stat when the asset's max for it is 0 or more. A
	/// player gets it once the inventory level reaches the configured minimum. Other types return
	/// false.
	/// </summary>
	public bool HasCharacterSetupAttribute(AttType attType) {
		CharacterAsset cAsset = asset as CharacterAsset;
		switch (attType) {
			case AttType.HEALTH:
				return true;
			case AttType.STRENGTH:
				return sideLogic.IsBot() ? cAsset.brawnMax >= 0 :
					MelmeVio.User.User.Instance.GetInventory.GetPlayerLevel() >= SystemSettings.Instance.MinLevelStrength;
			case AttType.DEXTERITY:
				return sideLogic.IsBot() ? cAsset.agilityMax >= 0 :
					MelmeVio.User.User.Instance.GetInventory.GetPlayerLevel() >= SystemSettings.Instance.MinLevelDexterity;
			case AttType.WISDOM:
				return sideLogic.IsBot() ? cAsset.wisdomMax >= 0 :
					MelmeVio.User.User.Instance.GetInventory.GetPlayerLevel() >= SystemSettings.Instance.MinLevelWisdom;
			default:
				return false;
		}
	}

	public void SetupWith(CharacterAsset asset_, int maxStats_) {
		asset = asset_;

		specific_except_fear = new List<AttributeInstance>();
		// Bots get no upgrade, so every increase below is 0 for them. sideLogic must already be
		// set before this runs.
		MelmeVio.Data.AbilityUpgrade upgrade = sideLogic.IsBot() ? null : MelmeVio.User.User.Instance.GetInventory.GetAbilityUpgrade(asset.id);
		int moralIncrease = upgrade == null ? 0 : upgrade.morale;
		// Health starts full, with value and max both equal to the asset max plus the morale
		// upgrade.
		moral = new AttributeInstance(
			AttType.HEALTH,
			asset_.moralMax + moralIncrease, asset_.moralMax + moralIncrease,
			-1, // TTL infinity
			this);
		attributes.Add(moral);

		if (HasCharacterSetupAttribute(AttType.STRENGTH)) {
			int abLevelAtt = upgrade == null ? 0 : upgrade.strength;
			// The value is the asset max plus the upgrade, e.g. brawnMax 3 with upgrade 1 starts
			// at 4. The max argument is maxStats_, not the asset value.
			brawn = new AttributeInstance(
				AttType.STRENGTH,
				asset_.brawnMax + abLevelAtt, maxStats_,
				-1, // TTL infinity
				this);
			attributes.Add(brawn);
			specific_except_fear.Add(brawn);
		} else {
			brawn = null;
		}

		if (HasCharacterSetupAttribute(AttType.DEXTERITY)) {
			int abLevelAtt = upgrade == null ? 0 : upgrade.agility;
			agility = new AttributeInstance(
				AttType.DEXTERITY,
				asset_.agilityMax + abLevelAtt, maxStats_,
				-1, // TTL infinity
				this);
			attributes.Add(agility);
			specific_except_fear.Add(agility);
		} else {
			agility = null;
		}

		if (HasCharacterSetupAttribute(AttType.WISDOM)) {
			int abLevelAtt = upgrade == null ? 0 : upgrade.wisdom;
			wisdom = new AttributeInstance(
				AttType.WISDOM,
				asset_.wisdomMax + abLevelAtt, maxStats_,
				-1, // TTL infinity
				this);
			attributes.Add(wisdom);
			specific_except_fear.Add(wisdom);
		} else {
			wisdom = null;
		}

		// Stun, armor and lethal are added for every character. Lethal is 1 or 0 with a max of 1.
		attributes.Add(new AttributeInstance(
			AttType.STUN_TTL,
			0, // value
			-1, // max, not used
			-1, // TTL infinity
			this));
		attributes.Add(new AttributeInstance(
			AttType.ARMOR,
			asset_.armorMax,
			-1, // max, not used
			-1, // TTL infinity
			this));
		attributes.Add(new AttributeInstance(
			AttType.LETHAL,
			asset_.isLethal ? 1 : 0,
			1,
			-1, // TTL infinity
			this));
	}

	/// <summary>
	/// A character counts as alive until its health attribute reaches its limit.
	/// </summary>
	public override bool IsAlive() {
		return !moral.AtLimit();
	}

	public override void AddAttrModfication(AttType attType, object cause, CardAction cardAction, TimeScope timeScope, ModificationType modType, float parameter) {
		// Health changes only log quest-tracking warnings, and the modification still goes ahead
		// below.
		if (attType == AttType.HEALTH) {
			if (sideLogic.IsBot() && parameter < 0) {
				Debug.LogWarning("QuestTracking-->enemy player lost health");
			} else if (!sideLogic.IsBot() && parameter > 0) {
				Debug.LogWarning("QuestTracking-->current player got health");
			}
		}
		// ALL is applied to each existing stat attribute one by one, never to health.
		if (attType == AttType.ALL) {
			Util.Assert(specific_except_fear != null);
			specific_except_fear.ForEach(a => {
				Util.Assert(a != null);
				a.AddAttrModfication(cause, cardAction, timeScope, modType, parameter);
			});
		} else {
			base.AddAttrModfication(attType, cause, cardAction, timeScope, modType, parameter);
		}
	}
	
	public override string GetID() {
		return this.asset.name;
	}

	/// <summary>
	/// RANDOM can be consumed if any one of the three stats can pay the value.
	/// </summary>
	public override bool CanConsumeAttribute(AttType attType, float consumeValue) {
		if (attType == AttType.RANDOM) {
			// return true if has any of the 3 consumable...
			return base.CanConsumeAttribute(AttType.STRENGTH, consumeValue) || base.CanConsumeAttribute(AttType.DEXTERITY, consumeValue) || base.CanConsumeAttribute(AttType.WISDOM, consumeValue);
		}

		return base.CanConsumeAttribute(attType, consumeValue);
	}
}
