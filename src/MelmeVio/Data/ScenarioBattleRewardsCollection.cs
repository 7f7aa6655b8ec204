using System;

namespace MelmeVio.Data
{
    /// <summary>
    /// A battle reward row of the server; the game's own data comes from its assets, so only the id is
    /// read.
    /// </summary>
    [Serializable]
    public class ServerBattleReward
    {
        public int id;
    }

    public class ScenarioBattleRewardsCollection : ServerDataCollection<ScenarioBattleRewardsCollectionEnvelope>
    {
        public ScenarioBattleRewardsCollection()
        {
            fileName = "ScenarioBattleRewardsCollection";
        }
    }
}
