using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CardManagerAsset", menuName = "CardGame/Meta/CardManagerAsset", order = 0)]
public class CardManagerAsset : ScriptableObject
{
    /// <summary>
    /// The serialized lists are authoring data. The properties expose only the NonSerialized
    /// runtime lists: the cards and characters start empty on every load (the server's tables fill
    /// them), the locations and mulligan bonus cards start as authored.
    /// </summary>
    [SerializeField]
    private List<CardAsset> availableCards;
    [SerializeField]
    private List<CharacterAsset> availableCharacters;
    [SerializeField]
    private List<DeckCard> availableLocations;
    [SerializeField]
    private CharacterAsset defaultCharacter;
    [SerializeField]
    private List<CardAsset> mulliganBonusCards;

    public CardAbilityManagerAsset cardAbilityManagerAsset;

    [ReadOnly]
    public int nextCardId = 9999999;


    // RUNTIME
    [System.NonSerialized]
    private List<CardAsset> availableCardsRuntime = new List<CardAsset>();
    [System.NonSerialized]
    private List<CharacterAsset> availableCharactersRuntime = new List<CharacterAsset>();
    [System.NonSerialized]
    private List<DeckCard> availableLocationsRuntime = new List<DeckCard>();
    [System.NonSerialized]
    private List<CardAsset> mulliganBonusCardsRuntime = new List<CardAsset>();
    // END RUNTIME
    
    void OnEnable()
    {
        availableLocationsRuntime = new List<DeckCard>(availableLocations);
        mulliganBonusCardsRuntime = new List<CardAsset>(mulliganBonusCards);
    }

    public List<CardAsset> AvailableCards
    {
        get { return availableCardsRuntime; }
    }

    public List<CharacterAsset> AvailableCharacters
    {
        get { return availableCharactersRuntime; }
    }

    public List<DeckCard> AvailableLocations
    {
        get { return availableLocationsRuntime; }
    }

    public CharacterAsset DefaultCharacter
    {
        // Ignores the defaultCharacter field. Throws ArgumentOutOfRangeException when no runtime
        // character exists.
        get { return AvailableCharacters[0]; }
    }

    public List<CardAsset> MulliganBonusCards
    {
        get { return mulliganBonusCardsRuntime; }
    }
}
