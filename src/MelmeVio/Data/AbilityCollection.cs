using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// The server's abilities (the characters a deck is played with).
    /// </summary>
    public class AbilityCollection : ServerDataCollection<AbilityCollection.AbilityEnv>
    {
        [Serializable]
        public class AbilityEnv
        {
            public List<CardAsset.HelperAbilityWithId> collection = new List<CardAsset.HelperAbilityWithId>();
        }

        public AbilityCollection()
        {
            fileName = "AbilityCollection";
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
