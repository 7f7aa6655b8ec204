using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// The server's card abilities: server id and name. The name links each to the client's
    /// CardAbilityEntity.
    /// </summary>
    public class CardAbilityCollection : ServerDataCollection<CardAbilityCollection.CardAbilityEnv>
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

        public CardAbilityCollection()
        {
            fileName = "CardAbilityCollection";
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
