using System;
using System.Collections.Generic;
using UnityEngine;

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

    public class DailyLoginCollection : ServerDataCache
    {
        DailyLoginCollectionEnvelope env = new DailyLoginCollectionEnvelope();

        public DailyLoginCollection()
        {
            fileName = "DailyLoginCollection";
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
        /// The set's days as held (callers may reorder a copy); empty for an unknown set.
        /// </summary>
        public List<DailyItem> GetDailyItemsForSetId(int setId)
        {
            DailySet set = env.collection.Find(x => x.id == setId);
            return set != null ? set.items : new List<DailyItem>();
        }
    }
}
