using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// What an ability gains from the player's level: the stat bonuses in effect from a level on.
    /// </summary>
    [Serializable]
    public class AbilityUpgrade
    {
        public int abilityId;
        public int level;
        public int strength;
        public int agility;
        public int wisdom;
        public int morale;
    }

    public class AbilityUpgradeCollection : ServerDataCache
    {
        [Serializable]
        public class AbilityUpgradeEnv
        {
            public List<AbilityUpgrade> collection = new List<AbilityUpgrade>();
        }

        AbilityUpgradeEnv env = new AbilityUpgradeEnv();

        public AbilityUpgradeCollection()
        {
            fileName = "AbilityUpgradeCollection";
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
        /// The ability's upgrade of the highest level not above level; null when none applies.
        /// </summary>
        public AbilityUpgrade GetAbilityUpgrade(int abilityId, int level)
        {
            AbilityUpgrade best = null;
            foreach (AbilityUpgrade upgrade in env.collection)
            {
                if (upgrade.abilityId == abilityId && upgrade.level <= level && (best == null || upgrade.level > best.level))
                {
                    best = upgrade;
                }
            }
            return best;
        }
    }
}
