/*
 * Mirrors the server's deck list and applies it to the local CardMetaManager. InventoryDeck is the
 * flat server form of a deck: id, name, ability id and a count for each card id. DecksInventory
 * stores those decks by server id. SyncClientAsset matches each one to a local custom deck by
 * server_id, rewrites a local deck that differs and creates one that is missing. Local decks with
 * no server entry are left untouched.
 */
using System;
using System.Collections.Generic;

namespace MelmeVio.User
{
    [Serializable]
    public class InventoryDeckCard
    {
        public int id;
        public int count;

        public InventoryDeckCard()
        {
        }
    }

    [Serializable]
    public class InventoryDeck
    {
        public int id;
        public string name;
        public int ability_id;

        public List<InventoryDeckCard> cards = new List<InventoryDeckCard>();

        public InventoryDeck()
        {
        }

        /// <summary>
        /// Copies of one card collapse into one entry; a deck with cards 4, 4 and 9 gives {4:2,
        /// 9:1}. Empty slots with no card are skipped.
        /// </summary>
        public InventoryDeck(Deck deck)
        {
            this.id = deck.server_id;
            this.name = deck.deckName;
            this.ability_id = deck.GetDeckCharacter().id;
            foreach (DeckCard dCard in deck.deckCards)
            {
                if (dCard.card != null)
                {
                    InventoryDeckCard iDeckCard = cards.Find(x => x.id == dCard.card.id);
                    if (iDeckCard != null)
                    {
                        iDeckCard.count++;
                    }
                    else
                    {
                        iDeckCard = new InventoryDeckCard() { id = dCard.card.id, count = 1 };
                        cards.Add(iDeckCard);
                    }
                }
            }
        }

        /// <summary>
        /// Card order is ignored. The count check runs first, then each card here must exist in
        /// other with the same count.
        /// </summary>
        public bool IsSameAs(InventoryDeck other)
        {
            bool same = true;
            same &= (id == other.id);
            same &= (name == other.name);
            same &= (ability_id == other.ability_id);
            same &= (cards.Count == other.cards.Count);
            if (same == true)
            {
                foreach (InventoryDeckCard card in cards)
                {
                    InventoryDeckCard otherCard = other.cards.Find(x => x.id == card.id);
                    same &= (otherCard != null && card.count == otherCard.count);
                }
            }
            return same;
        }
    }

    public class DecksInventory
    {
        protected Dictionary<int, InventoryDeck> entity_dic = new Dictionary<int, InventoryDeck>();

        public DecksInventory() { }

        public Dictionary<int, InventoryDeck> Data { get { return entity_dic; } }

        public void AddEntity(InventoryDeck iDeck)
        {
            if (iDeck != null)
            {
                // A null deck is ignored, and Dictionary.Add throws when a deck with that server
                // id is already stored.
                entity_dic.Add(iDeck.id, iDeck);
            }
        }

        public void SyncClientAsset(CardMetaManager asset)
        {
            foreach (int key in entity_dic.Keys)
            {
                InventoryDeck iDeck = entity_dic[key];
                // Decks are linked by server_id, not by their local id.
                Deck deck = asset.customDecks.Find(x => x.server_id == iDeck.id);
                if (deck != null)
                {
                    // The local deck is flattened so it can be compared with the server copy; work
                    // happens only when they differ.
                    InventoryDeck comparedDeck = new InventoryDeck(deck);
                    if (comparedDeck.IsSameAs(iDeck) == false)
                    {
                        deck.deckName = iDeck.name;
                        if (iDeck.ability_id != comparedDeck.ability_id)
                        {
                            // The character changes only when the ability id differs, and the
                            // characters list is reduced to that single character.
                            asset.SetDeckCharacter(deck.id, iDeck.ability_id);
                            deck.characters.Clear();
                            deck.characters.Add(CardManager.Instance.FindAvailableCharacter(iDeck.ability_id));
                        }

                        // First pass: drop local cards whose id the server deck lacks. The --i
                        // revisits the same index, which matters when a removal shifts later cards
                        // down.
                        for (int i = 0; i < deck.deckCards.Count; ++i)
                        {
                            DeckCard dCard = deck.deckCards[i];
                            InventoryDeckCard iDeckCard = iDeck.cards.Find(x => x.id == dCard.card.id);
                            if (iDeckCard == null)
                            {
                                asset.RemoveDeckCard(deck, dCard);
                                --i;
                            }
                        }

                        foreach (InventoryDeckCard iDeckCard in iDeck.cards)
                        {
                            // Second pass: match copy counts. Server 3 and local 1 adds 2 copies;
                            // server 2 and local 4 removes dCards[0] and dCards[1]. FindAll
                            // returns a separate list, so removals do not disturb it.
                            List<DeckCard> dCards = deck.deckCards.FindAll(x => x.card.id == iDeckCard.id);
                            int count = 0;
                            if (dCards != null)
                            {
                                count = dCards.Count;
                            }
                            if (count > iDeckCard.count)
                            {
                                for (int i = 0; i < (count - iDeckCard.count); ++i)
                                {
                                    asset.RemoveDeckCard(deck, dCards[i]);
                                }
                            }
                            else if (count < iDeckCard.count)
                            {
                                for (int i = 0; i < (iDeckCard.count - count); ++i)
                                {
                                    CardAsset cAsset = CardManager.Instance.FindAvailableCard(iDeckCard.id);
                                    // A card id with no available asset is skipped, so the deck
                                    // can end up short of the server count.
                                    if (cAsset != null)
                                    {
                                        asset.AddDeckCard(deck, cAsset, true);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A deck with no local match is created empty and bound to the server id, so
                    // the next sync matches it. It is then filled with count copies of each card.
                    deck = asset.AddEmptyDeck(iDeck.name, CardManager.Instance.FindAvailableCharacter(iDeck.ability_id), -1);
                    CardMetaManager.Instance.SetDeckServerId(deck.id, iDeck.id);

                    foreach (InventoryDeckCard iDeckCard in iDeck.cards)
                    {
                        for (int i = 0; i < iDeckCard.count; ++i)
                        {
                            CardAsset cAsset = CardManager.Instance.FindAvailableCard(iDeckCard.id);
                            if (cAsset != null)
                            {
                                asset.AddDeckCard(deck, cAsset, true);
                            }
                        }
                    }
                }
            }

        }
    }
}
