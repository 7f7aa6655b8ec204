/*
 * Base card asset holding data shared by all card types, with one subclass per type. Actions are
 * fetched once from the ability manager by cardAbilityID and cached, and the queries for action
 * points, manual selection, stat increases and descriptions all run over that cache. Cards
 * round-trip through JSON by way of a helper object, and the faction and ability references are
 * stored as path strings that end in a number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CardAsset : MultiAssetRoot
{
	public string displayName;

	[ReadOnly]
	public CardType cardType;

	public int level;

	public CardClass cardClass;

	public string textDescription;

	public bool hasDrain;

	public bool isMetaCard;

	[HideInInspector]
	public Resource faceResource = new Resource();

	public int cost = 1;

	public CardSubType cardSubType = CardSubType.NONE;

	public Rarity rarity = Rarity.NO_GEM;

	/// <summary>
	/// Built lazily by Actions and not cleared here, so a cardAbilityID changed after the first
	/// read is not picked up.
	/// </summary>
	[NonSerialized]
	private List<CardAction> cachedActions;

	/// <summary>
	/// -1 means no ability: Actions stays empty and the helper's cardAbilities is written as an
	/// empty string.
	/// </summary>
	[HideInInspector]
	public int cardAbilityID = -1;

	public List<CardAction> Actions
	{
		get
		{
			// The cache is created on the first read even when the manager is absent; in that case
			// it stays empty from then on.
			if (this.cachedActions == null)
			{
				this.cachedActions = new List<CardAction>();
				if (this.cardAbilityID != -1)
				{
					List<CardAction> list = null;
					if (CardAbilityManager.Instance != null)
					{
						list = CardAbilityManager.Instance.GetSpellActionsForClientId(this.cardAbilityID);
					}
					if (list != null)
					{
						for (int i = 0; i < list.Count; i++)
						{
							CardAction cardAction = list[i];
							// Only top-level actions, those without a parent, are kept.
							if (cardAction.parent == null)
							{
								this.cachedActions.Add(cardAction);
							}
						}
					}
				}
			}
			return this.cachedActions;
		}
	}

	private void OnEnable()
	{
	}

	public virtual AttType GetLifeAtt()
	{
		return AttType.NONE;
	}

	/// <summary>
	/// Builds the runtime instance bound to a side and slot, carrying only DRAIN (1 if hasDrain,
	/// else 0); subclasses add their attributes after calling this.
	/// </summary>
	public virtual CardInstance CreateInstance(SideLogic sideLogic, int slotId)
	{
		CardInstance cardInstance = new CardInstance(sideLogic);
		cardInstance.asset = this;
		cardInstance.slotId = slotId;
		cardInstance.attributes.Add(new AttributeInstance(AttType.DRAIN, (!this.hasDrain) ? 0 : 1, -1, -1, cardInstance));
		return cardInstance;
	}

	public bool HasCardActionsForActionPoint(ActionPoint fsmActionPoint)
	{
		// True if any cached action's point may run at the given point, as decided by
		// CardTools.CanExecuteAction.
		return Util.TrueForAny<CardAction>(this.Actions, (CardAction action) => CardTools.CanExecuteAction(fsmActionPoint, action.actionPoint));
	}

	/// <summary>
	/// Concatenates textDescription with each action's description in cache order, passing
	/// cardInst, which is null by default, to each.
	/// </summary>
	public string GetDescription(CardInstance cardInst = null)
	{
		string description = string.Empty;
		description += this.textDescription;
		this.Actions.ForEach(delegate(CardAction ca)
		{
			description += ca.GetDescription(cardInst);
		});
		return description;
	}

	public bool HasAnyManualSelection()
	{
		return Util.TrueForAny<CardAction>(this.Actions, (CardAction ca) => ca.HasManualSelection());
	}

	public string SaveToString()
	{
		// CharacterAsset uses the ability helper; every other card uses HelperCard.
		CardAsset.Helper helper;
		if (this is CharacterAsset)
		{
			helper = new CardAsset.HelperAbility();
		}
		else
		{
			helper = new CardAsset.HelperCard();
		}
		this.PopulateHelper(helper);
		return JsonUtility.ToJson(helper, true);
	}

	public void LoadFromHelper(CardAsset.Helper help)
	{
		this.SetStats(help);
	}

	public void LoadFromString(string str)
	{
		CardAsset.Helper helper;
		if (this is CharacterAsset)
		{
			helper = new CardAsset.HelperAbility();
		}
		else
		{
			helper = new CardAsset.HelperCard();
		}
		// Populating before FromJsonOverwrite seeds the helper with the current values, so keys
		// absent from str leave those fields unchanged when SetStats applies the helper.
		this.PopulateHelper(helper);
		JsonUtility.FromJsonOverwrite(str, helper);
		this.SetStats(helper);
	}

	public virtual void PopulateHelper(CardAsset.Helper helper)
	{
		// name and displayName both take displayName.
		helper.name = (helper.displayName = this.displayName);
		helper.type = this.cardType;
		helper.useCost = this.cost;
		helper.faction = CardAsset.GetFactionString(this.cardClass);
		helper.faceType = this.faceResource.type;
		helper.facePath = this.faceResource.path;
		helper.level = this.level;
		helper.rarity = (int)this.rarity;
		// The client ability id is translated to a server id and formatted as a path; no ability,
		// or a server id of -1, gives an empty string.
		helper.cardAbilities = ((this.cardAbilityID != -1) ? CardAsset.GetCardAbilitiesString(CardAbilityManager.Instance.GetSpellServerIdForClientId(this.cardAbilityID)) : string.Empty);
		helper.description = this.textDescription;
	}

	protected virtual void SetStats(CardAsset.Helper helper)
	{
		this.displayName = helper.displayName;
		this.cardType = helper.type;
		this.cost = helper.useCost;
		this.level = helper.level;
		this.cardClass = CardAsset.GetFactionFromString(helper.faction);
		this.faceResource.type = helper.faceType;
		this.faceResource.path = helper.facePath;
		this.rarity = (Rarity)helper.rarity;
		// An empty cardAbilities gives -1; otherwise the trailing server id is mapped back to a
		// client id. A null string throws on Length.
		this.cardAbilityID = ((helper.cardAbilities.Length <= 0) ? -1 : CardAbilityManager.Instance.GetSpellClientIdForServerId(CardAsset.GetCardAbilitiesFromString(helper.cardAbilities)));
		this.textDescription = helper.description;
	}

	private static string GetFactionString(CardClass cardClass)
	{
		// Faction numbers are the enum value plus one, e.g. enum value 0 becomes
		// "/api/factions/1".
		int num = (int)(cardClass + 1);
		return "/api/factions/" + num;
	}

	private static CardClass GetFactionFromString(string sFaction)
	{
		// Takes the text after the last slash and subtracts one, reversing GetFactionString; a
		// non-numeric tail makes int.Parse throw.
		string s = sFaction.Substring(sFaction.LastIndexOf('/') + 1);
		CardClass result = (CardClass)(int.Parse(s) - 1);
		return result;
	}

	private static string GetCardAbilitiesString(int cardAbilityId)
	{
		if (cardAbilityId == -1)
		{
			return string.Empty;
		}
		return "/api/card_abilities/" + cardAbilityId;
	}

	/// <summary>
	/// Null or empty gives -1; otherwise parses the number after the last slash.
	/// </summary>
	private static int GetCardAbilitiesFromString(string sFaction)
	{
		if (sFaction == null || sFaction.Length <= 0)
		{
			return -1;
		}
		string s = sFaction.Substring(sFaction.LastIndexOf('/') + 1);
		int result = int.Parse(s);
		return result;
	}

	/// <summary>
	/// LEGENDARY rarity adds a prefix; ENCOUNTER displays as SUPPORT and ALLY as FOLLOWER, and an
	/// unlisted type yields only the prefix or an empty string.
	/// </summary>
	public static string GetCardTypeName(CardType _cardType, Rarity _cardRarity)
	{
		string text = string.Empty;
		if (_cardRarity == Rarity.LEGENDARY)
		{
			text += "LEGENDARY ";
		}
		switch (_cardType)
		{
		case CardType.ACTION:
			text += "ACTION";
			break;
		case CardType.ENCOUNTER:
			text += "SUPPORT";
			break;
		case CardType.ALLY:
			text += "FOLLOWER";
			break;
		case CardType.LOCATION:
			text += "LOCATION";
			break;
		case CardType.ABILITY:
			text += "ABILITY";
			break;
		}
		return text;
	}

	/// <summary>
	/// Caps the cost at 7, e.g. 9 gives 7 and 5 stays 5.
	/// </summary>
	public int GetCostTruncateTo7()
	{
		if (this.cost >= 7)
		{
			return 7;
		}
		return this.cost;
	}

	public bool HasIncreaseStatAction(AttType att)
	{
		return Util.TrueForAny<CardAction>(this.Actions, (CardAction action) => action.HasIncreaseStatAction(att));
	}

	/// <summary>
	/// NEVER always gives false; other points need an exact match, unlike the CanExecuteAction test
	/// in HasCardActionsForActionPoint.
	/// </summary>
	public bool HasActionPoint(ActionPoint actionPoint)
	{
		if (actionPoint == ActionPoint.NEVER)
		{
			return false;
		}
		bool result = Util.TrueForAny<CardAction>(this.Actions, (CardAction ac) => ac.actionPoint == actionPoint);
		return result;
	}

	/// <summary>
	/// Creates an empty ScriptableObject of the matching subclass, with ABILITY mapping to
	/// CharacterAsset. It sets the id and a name built from displayName, which is not yet set, so
	/// id 12 gives "__12". An unknown type asserts and returns null.
	/// </summary>
	public static CardAsset GenerateRuntime(int id, CardType cardType)
	{
		CardAsset cardAsset = null;
		switch (cardType)
		{
		case CardType.ALLY:
			cardAsset = ScriptableObject.CreateInstance<CardAllyAsset>();
			break;
		case CardType.ACTION:
			cardAsset = ScriptableObject.CreateInstance<CardActionAsset>();
			break;
		case CardType.ABILITY:
			cardAsset = ScriptableObject.CreateInstance<CharacterAsset>();
			break;
		case CardType.ENCOUNTER:
			cardAsset = ScriptableObject.CreateInstance<CardEncounterAsset>();
			break;
		case CardType.LOCATION:
			cardAsset = ScriptableObject.CreateInstance<CardLocationAsset>();
			break;
		}
		Util.Assert(cardAsset != null, "UNKNOWN card type=" + cardType);
		if (cardAsset != null)
		{
			cardAsset.id = id;
			cardAsset.name = cardAsset.displayName + "__" + id;
		}
		return cardAsset;
	}

	/// <summary>
	/// Flat JSON shape shared by all cards; the base PopulateHelper leaves quality, is_craftable,
	/// active and baseCardId at their defaults.
	/// </summary>
	[Serializable]
	public class Helper
	{
		public string name;

		public int rarity;

		public int quality;

		public string description;

		public string displayName;

		public CardType type;

		public int useCost;

		public string faction;

		public Resource.Type faceType;

		public string facePath;

		public bool is_craftable;

		public int active = 1;

		public int baseCardId;

		public int level = 1;

		public string cardAbilities;
	}

	[Serializable]
	public class HelperCard : CardAsset.Helper
	{
		public ReturnCardPile returnPile;

		public int fear;

		public int morale;

		public int armor;

		public int quickness;

		public int lethal;

		public int drain;

		public int charges;

		public CardSubType subtype;

		public int indistructable;
	}

	[Serializable]
	public class HelperCardWithId : CardAsset.HelperCard
	{
		public int id;

		/// <summary>
		/// Compares this helper with a new helper populated from card. id is copied over, so it
		/// never causes a mismatch, while rarity and level are checked against the card directly.
		/// </summary>
		public bool SameAs(CardAsset card)
		{
			CardAsset.HelperCardWithId helperCardWithId = new CardAsset.HelperCardWithId();
			helperCardWithId.id = this.id;
			card.PopulateHelper(helperCardWithId);
			if (this.returnPile != helperCardWithId.returnPile)
			{
				return false;
			}
			if (this.fear != helperCardWithId.fear)
			{
				return false;
			}
			if (this.morale != helperCardWithId.morale)
			{
				return false;
			}
			if (this.armor != helperCardWithId.armor)
			{
				return false;
			}
			if (this.quickness != helperCardWithId.quickness)
			{
				return false;
			}
			if (this.lethal != helperCardWithId.lethal)
			{
				return false;
			}
			if (this.charges != helperCardWithId.charges)
			{
				return false;
			}
			if (this.drain != helperCardWithId.drain)
			{
				return false;
			}
			if (this.indistructable != helperCardWithId.indistructable)
			{
				return false;
			}
			if (this.name != helperCardWithId.name)
			{
				return false;
			}
			if (this.type != helperCardWithId.type)
			{
				return false;
			}
			if (this.useCost != helperCardWithId.useCost)
			{
				return false;
			}
			if (this.faction != helperCardWithId.faction)
			{
				return false;
			}
			if (this.description != helperCardWithId.description)
			{
				return false;
			}
			if (this.subtype != helperCardWithId.subtype)
			{
				return false;
			}
			if (this.faceType != helperCardWithId.faceType)
			{
				return false;
			}
			if (this.facePath != helperCardWithId.facePath)
			{
				return false;
			}
			if (this.rarity != (int)card.rarity)
			{
				return false;
			}
			if (this.level != card.level)
			{
				return false;
			}
			if (this.cardAbilities != helperCardWithId.cardAbilities)
			{
				return false;
			}
			return true;
		}
	}

	[Serializable]
	public class HelperAbility : CardAsset.Helper
	{
		public int strength;

		public int agility;

		public int wisdom;

		public int morale;

		public string backgroundFacePath;

		public string abilityFacePath;

		public int lethal;

		public int armor;
	}

	[Serializable]
	public class HelperAbilityWithId : CardAsset.HelperAbility
	{
		public int id;

		/// <summary>
		/// Most fields are compared against the character's own members; only lethal and armor come
		/// from the helper that chara populates.
		/// </summary>
		public bool SameAs(CharacterAsset chara)
		{
			CardAsset.HelperAbilityWithId helperAbilityWithId = new CardAsset.HelperAbilityWithId();
			helperAbilityWithId.id = this.id;
			chara.PopulateHelper(helperAbilityWithId);
			if (this.strength != chara.brawnMax)
			{
				return false;
			}
			if (this.agility != chara.agilityMax)
			{
				return false;
			}
			if (this.wisdom != chara.wisdomMax)
			{
				return false;
			}
			if (this.morale != chara.moralMax)
			{
				return false;
			}
			if (this.displayName != chara.displayName)
			{
				return false;
			}
			if (this.useCost != chara.cost)
			{
				return false;
			}
			if (this.faction != CardAsset.GetFactionString(chara.cardClass))
			{
				return false;
			}
			if (this.facePath != chara.faceResource.path)
			{
				return false;
			}
			if (this.faceType != chara.faceResource.type)
			{
				return false;
			}
			if (this.backgroundFacePath != chara.backgroundResource.path)
			{
				return false;
			}
			if (this.abilityFacePath != chara.abilityResource.path)
			{
				return false;
			}
			if (this.lethal != helperAbilityWithId.lethal)
			{
				return false;
			}
			if (this.armor != helperAbilityWithId.armor)
			{
				return false;
			}
			return true;
		}
	}
}
