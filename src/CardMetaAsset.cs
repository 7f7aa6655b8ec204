/*
 * Defines the deck data kept for the player. DeckCard pairs a card with a slot id, and Deck holds
 * a named list of characters and deck cards. CardMetaAsset holds deck limits, id counters and the
 * runtime deck list that FindDeck searches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DeckCard
{
	/// <summary>
	/// These special slot ids are negative, and a new DeckCard defaults to -1.
	/// </summary>
	public const int SLOTID_MANA_CARD_BONUS = -10;
	public const int SLOTID_OFFSET_GETINHAND_CARD = -1000000;
    public const int SLOTID_OFFSET_SUMMON_CARD = -2000000;
    
    [ReadOnly]
    public int slotId;
	public CardAsset card;
	
	public DeckCard()
	{
		slotId = -1;
		card = null;
	}
	
	public DeckCard(int slotid_, CardAsset card_)
	{
		slotId = slotid_;
		card = card_;
	}
}

[Serializable]
public class DeckId
{
    [ReadOnly]
    public int deckId = -1;
}

[Serializable]
public class Deck
{
    public string deckName;
    [ReadOnly]
    public int id = -1;
    [ReadOnly]
    public int staticId = -1;
    [ReadOnly]
    public int deckEditId = 1;

    public DeckType type = DeckType.TEST;
    public List<CharacterAsset> characters = new List<CharacterAsset>();
    public List<DeckCard> deckCards = new List<DeckCard>();

    [ReadOnly]
    public int server_id = -1;
	
	public Deck()
	{
		id = -1;
	}
	
	//*****************************
	// PUBLIC INTERFACE
	//*****************************
	public bool ContainsCardClass(CardClass deckClass)
	{
		return Util.TrueForAny(deckCards, (DeckCard _card) => 
		{ 
            return _card.card.cardClass == deckClass; 
		}); 
	}
	
	public bool ContainsCard(CardAsset card) 
	{ 
		return Util.TrueForAny(deckCards, (DeckCard _card) => 
		{ 
			return _card.card == card; 
		}); 
	}
	
	public bool ContainsCard(int _id) 
	{
		return Util.TrueForAny(deckCards, (DeckCard _card) => 
		{ 
			return _card.card.id == _id; 
		}); 
	}
	
	public int GetCardCountInDeck(CardAsset card)
	{
		int iCount = 0;
		// Counts copies by reference, so a card in three slots gives 3.
		for(int i = 0; i < deckCards.Count; ++i)
		{
			if(deckCards[i].card == card)
			{
				iCount++;
			}
		}
		
		return iCount;
	}
	
	public CharacterAsset GetDeckCharacter()
	{
		// The first character is the deck's character. An empty list fails the assertion, and
		// indexing it throws ArgumentOutOfRangeException.
		Util.Assert(characters.Count > 0);
		return characters[0];
	}
	
	public Deck Clone()
	{
		Deck deck = new Deck();
		
		deck.deckName = this.deckName;
		// Characters and cards are shared asset references, not copies.
		deck.characters.AddRange(this.characters);
		
		foreach(DeckCard card in this.deckCards)
		{
			DeckCard dkCard = new DeckCard();
			dkCard.card = card.card;
			// Every copied slot gets slotId 0. id, staticId, deckEditId and type keep the new
			// deck's defaults, and only server_id is carried over.
			dkCard.slotId = 0;
			deck.deckCards.Add(dkCard);
		}

        deck.server_id = this.server_id;
		
		return deck;
	}
}

[CreateAssetMenu(fileName = "CardMetaAsset", menuName = "CardGame/Meta/CardMetaAsset", order = 0)]
public class CardMetaAsset : ScriptableObject
{
    [SerializeField]
    private List<Deck> playerDecks = new List<Deck>();

	[ReadOnly]
	public int nextSlotId;
	public int maxPlayerDecks;
	public int maxCardsPerDeck;
	
	[ReadOnly]
	public int nextDeckId = 999999;
	
	/// <summary>
	/// Not serialized, so it starts empty on each load. FindDeck searches only this list and gives
	/// the first deck with the id, or null.
	/// </summary>
	[System.NonSerialized]
	private List<Deck> playerDecksRuntime = new List<Deck>();

    public List<Deck> PlayerDecks
    {
        get { return playerDecksRuntime; }
    }

    public Deck FindDeck(int deckId)
    {
        return PlayerDecks.Find((dk) =>
                         {
                             return dk.id == deckId;
                         });
    }
}
