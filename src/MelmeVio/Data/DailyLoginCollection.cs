using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// One day of a daily login set: its rewards and the client id of its icon.
    /// </summary>
    [Serializable]
    public class DailyItem
    {
        public int day;
        public string clientId;
        public List<ServerReward> rewards = new List<ServerReward>();
    }

    [Serializable]
    public class DailySet
    {
        public int id;
        public List<DailyItem> items = new List<DailyItem>();
    }

    public class DailyLoginCollection : ServerDataCollection<DailyLoginCollectionEnvelope>
    {
        public DailyLoginCollection()
        {
            fileName = "DailyLoginCollection";
        }

        /// <summary>
        /// The set's days as held (callers may reorder a copy); empty for an unknown set.
        /// </summary>
        public List<DailyItem> GetDailyItemsForSetId(int setId)
        {
            DailySet set = env.collection.Find(x => x.id == setId);
            return set != null ? set.items : new List<DailyItem>();
        }
    }
}
