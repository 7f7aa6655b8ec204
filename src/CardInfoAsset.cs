/*
 * Maps card classes, types and rarities to their display assets through three lists kept in the
 * asset. Each getter scans its list again with a linear search. Only the rarity's selection
 * context is computed instead of looked up.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How card classes, types and rarities are shown: sprites, names, colours and materials, looked
/// up by value. A value without an entry gives no sprite or material, an empty name, white.
/// </summary>
[CreateAssetMenu(fileName = "CardInfoAsset", menuName = "CardGame/CardInfoAsset")]
public class CardInfoAsset : ScriptableObject
{
	/// <summary>
	/// Each list is searched by its key field. A value missing from its list makes the Find helpers
	/// return null, which leads to the fallbacks in the getters.
	/// </summary>
	public List<CardClassRepresentation> classRepresentations = new List<CardClassRepresentation>();
	public List<CardTypeRepresentation> typeRepresentations = new List<CardTypeRepresentation>();
	public List<CardRarityRepresentation> rarityRepresentations = new List<CardRarityRepresentation>();

	public Sprite oneCardCopyIcon;
	public Sprite twoCardsCopyIcon;
	public Sprite twoCardsCopyGrayIcon;

	/// <summary>
	/// List.Find returns the first entry with that class, so a later entry with the same class is
	/// never used.
	/// </summary>
	CardClassRepresentation FindClass(CardClass cardClass)
	{
		return classRepresentations.Find(r => r.cardClass == cardClass);
	}

	/// <summary>
	/// Types and rarities follow the same first-match rule.
	/// </summary>
	CardTypeRepresentation FindType(CardType cardType)
	{
		return typeRepresentations.Find(r => r.cardType == cardType);
	}

	CardRarityRepresentation FindRarity(Rarity rarity)
	{
		return rarityRepresentations.Find(r => r.cardRarity == rarity);
	}

	public string GetCardClassRepresentationName(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? string.Empty : r.className;
	}

	public Sprite GetCardClassRepresentationSprite(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? null : r.classSprite;
	}

	public Color GetClassColor(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? Color.white : r.color;
	}

	public Material GetClassCardMaterial(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? null : r.cardMaterial;
	}

	public Sprite GetClassCardBack(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		// The class card-back, deck and deck-edit getters all call FindClass, so one missing class
		// entry makes every one of them return null.
		return r == null ? null : r.cardBack;
	}

	public Sprite GetClassDeck(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? null : r.deck;
	}

	public ResourceSelectDecksHeroes GetClassSelectDeckHero(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? null : r.selectDeckHero;
	}

	public Material GetClassDeckEditMaterial(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? null : r.deckEditItemMaterial;
	}

	public Sprite GetClassDeckEditItemSprite(CardClass cardClass)
	{
		CardClassRepresentation r = FindClass(cardClass);
		return r == null ? null : r.deckEditItemSprite;
	}

	public string GetCardDescriptionBladeTypeRepresentationName(CardType cardType)
	{
		CardTypeRepresentation r = FindType(cardType);
		return r == null ? string.Empty : r.typeName;
	}

	public Sprite GetCardDescriptionBladeTypeRepresentationSprite(CardType cardType)
	{
		CardTypeRepresentation r = FindType(cardType);
		return r == null ? null : r.typeSprite;
	}

	public string GetCardRarityRepresentationName(Rarity rarity)
	{
		CardRarityRepresentation r = FindRarity(rarity);
		return r == null ? string.Empty : r.rarityName;
	}

	public Sprite GetCardRarityRepresentationSprite(Rarity rarity)
	{
		CardRarityRepresentation r = FindRarity(rarity);
		return r == null ? null : r.raritySprite;
	}

	public Color GetCardRaritycolor(Rarity rarity)
	{
		// Returns the entry's selectionHighlightColor; the rarity has no separate display colour
		// here.
		CardRarityRepresentation r = FindRarity(rarity);
		return r == null ? Color.white : r.selectionHighlightColor;
	}

	/// <summary>
	/// The selection context of a rarity: its value plus 9 (COMMON gives RARITY_COMMON).
	/// </summary>
	public SelectionContextId GetCardRarityRepresentationSelectionHighlight(Rarity rarity)
	{
		// Shifts the rarity by the distance between COMMON and RARITY_COMMON. This holds only
		// while both enums list the rarities in the same order with no gaps: the rarity after
		// COMMON maps to the context right after RARITY_COMMON. No entry of rarityRepresentations
		// is read, so a rarity without an entry still gets a context.
		return (SelectionContextId)((int)rarity + (int)SelectionContextId.RARITY_COMMON - (int)Rarity.COMMON);
	}
}
