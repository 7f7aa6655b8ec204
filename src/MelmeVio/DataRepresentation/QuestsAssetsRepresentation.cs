using System;
using System.Collections.Generic;

namespace MelmeVio.DataRepresentation
{
    /// <summary>
    /// A quest as the player sees it: texts, kind and rewards.
    /// </summary>
    [Serializable]
    public class QuestsAssetsRepresentation
    {
        public enum QuestType
        {
            /// Progress counts up to 100 (percent).
            Incremental,
            /// Done or not done.
            Single
        }

        public int id;
        public string questTitle;
        public string questDescription;
        public QuestType questType;
        [NonSerialized]
        public List<Reward> rewards = new List<Reward>();
    }
}
