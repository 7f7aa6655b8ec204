using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// One line of what a box holds: refCount of a currency (refId), or refCount cards of a
    /// rarity (refId naming a card when one is promised).
    /// </summary>
    [Serializable]
    public class GachaBoxDefinition
    {
        /// <summary>
        /// The values of ServerRewardType.Currency and ServerRewardType.Card.
        /// </summary>
        public enum RefType
        {
            CURRENCY = 1,
            CARD = 2
        }

        public int gachaBoxId;
        public int refType;
        public int refId;
        public int refCount;
        public int rarity;
    }

    public class GachaBoxDefinitionsCollection : ServerDataCollection<GachaBoxDefinitionCollectionEnvelope>
    {
        public GachaBoxDefinitionsCollection()
        {
            fileName = "GachaBoxDefinitionsCollection";
        }

        /// <summary>
        /// A new list, empty for an unknown box.
        /// </summary>
        public List<GachaBoxDefinition> GetDefinitionsForGacha(int gachaBoxId)
        {
            return env.collection.FindAll(x => x.gachaBoxId == gachaBoxId);
        }
    }
}
