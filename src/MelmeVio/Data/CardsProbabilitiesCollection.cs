/*
 * Holds the server's list of battles whose deck is drawn with card priorities. PrioritizeCards
 * answers for a battle id by looking for any row that carries it.
 */
using System;
using System.Collections.Generic;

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

    public class CardsProbabilitiesCollection : ServerDataCollection<CardsProbabilitiesCollection.CardsProbabilityEnv>
    {
        [Serializable]
        public class CardsProbabilityEnv
        {
            public List<CardsProbability> collection = new List<CardsProbability>();
        }

        public CardsProbabilitiesCollection()
        {
            fileName = "CardsProbabilitiesCollection";
        }

        public bool PrioritizeCards(int battleId)
        {
            // An id the table lacks, or an empty table, gives false.
            return env.collection.Exists(x => x.battleId == battleId);
        }
    }
}
