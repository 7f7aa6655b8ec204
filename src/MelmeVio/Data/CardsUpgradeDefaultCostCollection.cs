using System;
using System.Collections.Generic;
using UnityEngine;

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

    public class CardsUpgradeDefaultCostCollection : ServerDataCache
    {
        [Serializable]
        public class CardUpgradeDefaultCostEnv
        {
            public List<CardUpgradeDefaultCost> collection = new List<CardUpgradeDefaultCost>();
        }

        CardUpgradeDefaultCostEnv env = new CardUpgradeDefaultCostEnv();

        public CardsUpgradeDefaultCostCollection()
        {
            fileName = "CardsUpgradeDefaultCostCollection";
        }

        protected override string GetCacheData()
        {
            return JsonUtility.ToJson(env, true);
        }

        protected override void ConstructFromString(string str)
        {
            env.collection.Clear();
            JsonUtility.FromJsonOverwrite(str, env);
        }

        public override void OnReceivedDataFromServer(string str)
        {
            ConstructFromString("{\"collection\": " + str + "}");
            base.OnReceivedDataFromServer(str);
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
