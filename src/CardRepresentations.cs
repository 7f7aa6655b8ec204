/*
 * Serializable records that pair card classes, types and rarities with the sprites, names, colours
 * and materials used to display them. Each record is keyed by its enum field and holds no logic.
 */
using UnityEngine;

[System.Serializable]
public class CardClassRepresentation
{
    public CardClass cardClass;
    public Sprite classSprite;
    public string className;
    public Color color;
    public Color deckShowcaseColor;
    public TextColors textsColors;
    public Material cardMaterial;
    public Sprite cardBackground;
    public Sprite cardBack;
    public Sprite deck;
    public Sprite classOrnamentInDeckEdit;
    public ResourceSelectDecksHeroes selectDeckHero;
    public Material deckEditItemMaterial;
    public Sprite deckEditItemSprite;
}

[System.Serializable]
public class CardTypeRepresentation
{
    public CardType cardType;
    public Sprite typeSprite;
    public string typeName;
}

[System.Serializable]
public class CardRarityRepresentation
{
    public Rarity cardRarity;
    public Sprite raritySprite;
    public string rarityName;
    public Color selectionHighlightColor;
}

/// <summary>
/// Gives each rarity a shop text and colour, kept separate from CardRarityRepresentation's name and
/// highlight colour.
/// </summary>
[System.Serializable]
public class CardRarityShopDetails
{
    public Rarity cardRarity;
    public string rarityText;
    public Color rarityTextColor;
}
