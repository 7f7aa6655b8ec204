using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// A battle in which the player's deck is drawn with card priorities.
    /// </summary>
    [Serializable]
    public class CardsProbability
    {
        public int battleId;
    }

    public class CardsProbabilitiesCollection : ServerDataCache
    {
        [Serializable]
        public class CardsProbabilityEnv
        {
            public List<CardsProbability> collection = new List<CardsProbability>();
        }

        CardsProbabilityEnv env = new CardsProbabilityEnv();

        public CardsProbabilitiesCollection()
        {
            fileName = "CardsProbabilitiesCollection";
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

        public bool PrioritizeCards(int battleId)
        {
            return env.collection.Exists(x => x.battleId == battleId);
        }
    }
}
