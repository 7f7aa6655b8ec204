using System;
using System.Collections.Generic;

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

    public class AbilityUpgradeCollection : ServerDataCollection<AbilityUpgradeCollection.AbilityUpgradeEnv>
    {
        [Serializable]
        public class AbilityUpgradeEnv
        {
            public List<AbilityUpgrade> collection = new List<AbilityUpgrade>();
        }

        public AbilityUpgradeCollection()
        {
            fileName = "AbilityUpgradeCollection";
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
