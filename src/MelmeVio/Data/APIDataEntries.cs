/*
 * Serializable envelope classes, each wrapping one public list so a whole list can be carried as a
 * single object with a named field; every list starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    [Serializable]
    public class DailyLoginCollectionEnvelope
    {
        public List<DailySet> collection = new List<DailySet>();
    }

    [Serializable]
    public class ServerDeckCardList
    {
        /// <summary>
        /// Unlike the other envelopes, this list's field is named cards rather than collection, so
        /// serialized data must use that name.
        /// </summary>
        public List<ServerDeckCard> cards = new List<ServerDeckCard>();
    }

    [Serializable]
    public class DecksCollectionEnvelope
    {
        public List<ServerDeck> collection = new List<ServerDeck>();
    }

    [Serializable]
    public class FeaturesCollectionEnvelope
    {
        public List<Feature> collection = new List<Feature>();
    }

    [Serializable]
    public class GachaBoxCollectionEnvelope
    {
        public List<GachaBoxElement> collection = new List<GachaBoxElement>();
    }

    [Serializable]
    public class GachaBoxDefinitionCollectionEnvelope
    {
        public List<GachaBoxDefinition> collection = new List<GachaBoxDefinition>();
    }
}
