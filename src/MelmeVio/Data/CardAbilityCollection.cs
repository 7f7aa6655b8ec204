using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// The server's card abilities: server id and name. The name links each to the client's
    /// CardAbilityEntity.
    /// </summary>
    public class CardAbilityCollection : ServerDataCache
    {
        [Serializable]
        public class CardAbility
        {
            public int id;
            public string name;
        }

        [Serializable]
        public class CardAbilityEnv
        {
            public List<CardAbility> collection = new List<CardAbility>();
        }

        CardAbilityEnv env = new CardAbilityEnv();

        public CardAbilityCollection()
        {
            fileName = "CardAbilityCollection";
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
        /// Null when the id is unknown.
        /// </summary>
        public CardAbility GetCardAbilityById(int id)
        {
            return env.collection.Find(x => x.id == id);
        }

        /// <summary>
        /// Null when the name is unknown.
        /// </summary>
        public CardAbility GetCardAbilityByName(string name)
        {
            return env.collection.Find(x => x.name == name);
        }
    }
}
