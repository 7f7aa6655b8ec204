/*
 * Holds the server's card unlocks and answers, by player level or by battle id, whether any card
 * unlocks there and which cards. Both lookups filter the rows, then GetCards turns each row's card
 * id into the card manager's CardAsset.
 */
using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// A card unlocked on reaching a level or on first winning a battle (the other field is 0).
    /// </summary>
    [Serializable]
    public class CardUnlock
    {
        public int cardId;
        public int level;
        public int battleId;
    }

    public class CardsUnlockCollection : ServerDataCollection<CardsUnlockCollection.CardUnlockEnv>
    {
        [Serializable]
        public class CardUnlockEnv
        {
            public List<CardUnlock> collection = new List<CardUnlock>();
        }

        public CardsUnlockCollection()
        {
            fileName = "CardsUnlockCollection";
        }

        public bool HasUnlockForLevel(int level)
        {
            return env.collection.Exists(x => x.level == level);
        }

        public bool HasUnlockForBattle(int battleId)
        {
            return env.collection.Exists(x => x.battleId == battleId);
        }

        public CardAsset[] GetUnlockedCardByLevel(int level)
        {
            // A level of 0 also matches every row unlocked by battle, since those rows hold 0 in
            // level.
            return GetCards(env.collection.FindAll(x => x.level == level));
        }

        public CardAsset[] GetUnlockedCardByBattle(int battleId)
        {
            return GetCards(env.collection.FindAll(x => x.battleId == battleId));
        }

        /// <summary>
        /// Cards the card manager does not know are left out.
        /// </summary>
        static CardAsset[] GetCards(List<CardUnlock> unlocks)
        {
            List<CardAsset> cards = new List<CardAsset>();
            // The result follows the table's row order, and a card listed twice comes out twice.
            foreach (CardUnlock unlock in unlocks)
            {
                CardAsset card = CardManager.Instance.FindAvailableCard(unlock.cardId);
                if (card != null)
                {
                    cards.Add(card);
                }
            }
            // Returns an empty array, not null, when no row matches or no card is known.
            return cards.ToArray();
        }
    }
}
