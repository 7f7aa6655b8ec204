using System;

namespace MelmeVio.Data
{
    public enum FeatureType
    {
        PHONECALL = 1,
        PVP = 2,
        QUESTS = 3
    }

    /// <summary>
    /// A feature and the player level it opens at.
    /// </summary>
    [Serializable]
    public class Feature
    {
        public FeatureType type;
        public int level;
    }

    public class FeaturesCollection : ServerDataCollection<FeaturesCollectionEnvelope>
    {
        public FeaturesCollection()
        {
            fileName = "FeaturesCollection";
        }

        /// <summary>
        /// Whether the player's level has opened the feature; a feature the table lacks is closed.
        /// With _wasLevelUp the level before the last level-up counts, so a battle played before
        /// the feature opened is judged by the level it was played at.
        /// </summary>
        public bool CheckFeatureAvailability(FeatureType _feature, bool _wasLevelUp = false)
        {
            Feature feature = env.collection.Find(x => x.type == _feature);
            int level = MelmeVio.User.User.Instance.Level - (_wasLevelUp ? 1 : 0);
            return feature != null && level >= feature.level;
        }
    }
}
