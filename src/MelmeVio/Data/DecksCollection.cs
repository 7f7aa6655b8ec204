using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    [Serializable]
    public class ServerDeckCard
    {
        public int id;
        public int count;
    }

    /// <summary>
    /// A deck the game provides: its ability (character) and its cards with their copies.
    /// </summary>
    [Serializable]
    public class ServerDeck
    {
        public int id;
        public string name;
        public int ability_id;
        public List<ServerDeckCard> cards = new List<ServerDeckCard>();
    }

    public class DecksCollection : ServerDataCollection<DecksCollectionEnvelope>
    {
        public DecksCollection()
        {
            fileName = "DecksCollection";
        }

        /// <summary>
        /// Builds the asset's runtime decks from the table. Each deck's id and server_id are the
        /// server id; its contents are rebuilt on every sync. Cards and characters the card
        /// manager does not know are left out.
        /// </summary>
        public void SyncClientAsset(CardMetaAsset asset)
        {
            foreach (ServerDeck serverDeck in env.collection)
            {
                Deck deck = asset.PlayerDecks.Find(x => x.server_id == serverDeck.id);
                if (deck == null)
                {
                    deck = new Deck();
                    deck.id = serverDeck.id;
                    deck.server_id = serverDeck.id;
                    asset.PlayerDecks.Add(deck);
                }
                deck.deckName = serverDeck.name;

                deck.characters.Clear();
                CharacterAsset character = CardManager.Instance.FindAvailableCharacter(serverDeck.ability_id);
                if (character != null)
                {
                    deck.characters.Add(character);
                }

                deck.deckCards.Clear();
                foreach (ServerDeckCard serverCard in serverDeck.cards)
                {
                    CardAsset card = CardManager.Instance.FindAvailableCard(serverCard.id);
                    for (int i = 0; card != null && i < serverCard.count; ++i)
                    {
                        deck.deckCards.Add(new DeckCard(deck.deckCards.Count, card));
                    }
                }
            }
        }
    }
}
