using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// What upgrading a card of a level and rarity costs: cardAmount copies and referenceAmount
    /// of the reward referenceType/referenceId (a currency).
    /// </summary>
    [Serializable]
    public class CardUpgradeDefaultCost
    {
        public int level;
        public int rarity;
        public int cardAmount;
        public int referenceType;
        public int referenceId;
        public int referenceAmount;
    }

    public class CardsUpgradeDefaultCostCollection : ServerDataCollection<CardsUpgradeDefaultCostCollection.CardUpgradeDefaultCostEnv>
    {
        [Serializable]
        public class CardUpgradeDefaultCostEnv
        {
            public List<CardUpgradeDefaultCost> collection = new List<CardUpgradeDefaultCost>();
        }

        public CardsUpgradeDefaultCostCollection()
        {
            fileName = "CardsUpgradeDefaultCostCollection";
        }

        /// <summary>
        /// The cost of upgrading the card from its level; null when the table has none.
        /// </summary>
        public CardUpgradeDefaultCost GetCostForCardUpgrade(CardAsset card)
        {
            return env.collection.Find(x => x.level == card.level && x.rarity == (int)card.rarity);
        }

        /// <summary>
        /// The fewest copies any upgrade of the rarity asks for; 0 when the table has none.
        /// </summary>
        public int GetMinimumCardsForUpgrade(Rarity rarity)
        {
            int minimum = 0;
            foreach (CardUpgradeDefaultCost cost in env.collection)
            {
                if (cost.rarity == (int)rarity && (minimum == 0 || cost.cardAmount < minimum))
                {
                    minimum = cost.cardAmount;
                }
            }
            return minimum;
        }
    }
}
