/*
 * Caches the XP table and converts between a player's level and cumulative XP. Rows arrive as a
 * server JSON array or as cached text, are stored in a dictionary keyed by level, and GetCacheData
 * writes them back out. The lookups expect levels 2 through Count+1 to be present, with level 1
 * implied to start at 0 XP.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelmeVio
{
    namespace Data
    {
        [System.Serializable]
        public class XpLevel
        {
            public int id;
            public int xp;
            public int level;
        }

        [System.Serializable]
        public class XpLevelEnv
        {
            public List<XpLevel> collection = new List<XpLevel>();
        }

        public class XpLevelsCollection : ServerDataCache
        {
            /// <summary>
            /// Keyed by level rather than row id; ToDictionary throws if two rows share a level.
            /// </summary>
            Dictionary<int, XpLevel> collection_dict = new Dictionary<int, XpLevel>();
            XpLevelEnv env = new XpLevelEnv();

            public XpLevelsCollection()
            {
                fileName = "XpLevelsCollection";
            }

            protected override string GetCacheData()
            {
                // Dictionary order decides the order of the written rows.
                env.collection = collection_dict.Values.ToList();

                string res = UnityEngine.JsonUtility.ToJson(env, true);

                return res;
            }
            protected override void ConstructFromString(string str)
            {
                // Cached text already has the collection field, so unlike server data it is read
                // without wrapping. Empty text keeps the current data.
                if (str.Length > 0)
                {
                    env.collection.Clear();
                    UnityEngine.JsonUtility.FromJsonOverwrite(str, env);
                    collection_dict = env.collection.ToDictionary(x => x.level, x => x);
                }
            }

            public override void OnReceivedDataFromServer(string str)
            {
                if (str.Length > 0)
                {
                    collection_dict.Clear();
                    env.collection.Clear();
                    // Wrapped so JsonUtility can read the bare array. Non-empty payloads reach the
                    // base class in this wrapped form.
                    str = "{\"collection\": " + str + "}";
                    UnityEngine.JsonUtility.FromJsonOverwrite(str, env);
                    if (env != null && env.collection != null && env.collection.Count > 0)
                    {
                        collection_dict = env.collection.ToDictionary(x => x.level, x => x);
                    }
                }
                base.OnReceivedDataFromServer(str);
            }

            public int GetXpForLevel(int level)
            {
                if (collection_dict.ContainsKey(level))
                {
                    return collection_dict[level].xp;
                }
                // -1 signals a level missing from the table.
                return -1;
            }

            public float GetLevelProgressionForXp(int currentLevel, int xp)
            {
                // Example with rows for levels 2, 3 and 4 at 100, 250 and 450 XP. Level 4 is the
                // top and returns 1. Level 2 with 175 XP gives (175 - 100) / (250 - 100) = 0.5.
                // Level 1 with 50 XP uses 0 as the floor and gives 0.5.
                if (currentLevel >= collection_dict.Count + 1)
                {
                    return 1f;
                }
                int min = currentLevel < 2 ? 0 : collection_dict[currentLevel].xp;
                int max = collection_dict[currentLevel + 1].xp;
                if (max == min)
                {
                    return 1f;
                }
                return (xp - min) / ((float)(max - min));
            }

            public int GetLevelForXp(int xp)
            {
                // Looking for total XP in range for each xp level
                // stop at first level containing inputted XP
                for (int index = 2; index < (collection_dict.Count + 2); ++index)
                {
                    // With the same table, 50 XP returns 1, exactly 100 returns 2, and 300 returns
                    // 3. 500 passes every threshold and returns the top level, 4.
                    int levelXp = collection_dict[index].xp;
                    if (xp < levelXp)
                    {
                        return index - 1;
                    }
                }
                return collection_dict.Count + 1;
            }
        }
    }
}
