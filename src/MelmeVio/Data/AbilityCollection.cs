using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// The server's abilities (the characters a deck is played with).
    /// </summary>
    public class AbilityCollection : ServerDataCache
    {
        [Serializable]
        public class AbilityEnv
        {
            public List<CardAsset.HelperAbilityWithId> collection = new List<CardAsset.HelperAbilityWithId>();
        }

        AbilityEnv env = new AbilityEnv();

        public AbilityCollection()
        {
            fileName = "AbilityCollection";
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
        /// Makes the asset's runtime characters match the table, as CardsCollection does for
        /// cards.
        /// </summary>
        public void SyncClientAsset(CardManagerAsset asset)
        {
            foreach (CardAsset.HelperAbilityWithId record in env.collection)
            {
                CharacterAsset character = asset.AvailableCharacters.Find(x => x.id == record.id);
                if (character == null)
                {
                    character = CardAsset.GenerateRuntime(record.id, CardType.ABILITY) as CharacterAsset;
                    character.LoadFromHelper(record);
                    asset.AvailableCharacters.Add(character);
                }
                else if (!record.SameAs(character))
                {
                    character.LoadFromHelper(record);
                }
            }
        }
    }
}
