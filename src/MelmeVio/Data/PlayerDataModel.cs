/*
 * Five serializable wrappers each hold one public list named collection, of game settings, server
 * products, battle rewards, scenario battles or scenarios, so that a list can be serialized as a
 * field of one object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Data {
    [Serializable]
    public class GameSettingEnv {
        /// <summary>
        /// Starts as an empty list, so a wrapper made with new has no null list to check before
        /// adding items.
        /// </summary>
        public List<GameSetting> collection = new List<GameSetting>();
    }

    [Serializable]
    public class ServerProductEnvelope {
        public List<ServerProduct> collection = new List<ServerProduct>();
    }

    [Serializable]
    public class ScenarioBattleRewardsCollectionEnvelope {
        public List<ServerBattleReward> collection = new List<ServerBattleReward>();
    }

    [Serializable]
    public class ScenarioBattlesCollectionEnvelope {
        public List<ServerScenarioBattle> collection = new List<ServerScenarioBattle>();
    }

    [Serializable]
    public class ScenariosCollectionEnvelope {
        public List<ServerScenario> collection = new List<ServerScenario>();
    }

}
