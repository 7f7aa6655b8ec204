/*
 * Serializable shapes of the player's scenario progress as the server sends it. Each entry points
 * at static data through a StaticDataLink id. UserScenarioEnv holds the list under the env field
 * that BattleProgress wraps payloads in.
 */
using System;
using System.Collections.Generic;
using MelmeVio.Data;


namespace MelmeVio
{
    namespace User
    {
        [Serializable]
        public class StaticDataLink
        {
            public int id;
        }

        [Serializable]
        public class UserScenarioBattle
        {
            public int id;
            public EntityStatus status; // AVAIL UNAVAIL COMPLETED
            /// <summary>
            /// 1 means the battle was won, and SyncClientAsset checks for exactly that value.
            /// </summary>
            public int isWin;
            /// <summary>
            /// Initialized inline so the id getter works on objects built in code before a link is
            /// set.
            /// </summary>
            public StaticDataLink scenarioBattle = new StaticDataLink();

            public int GetScenarioBattleStaticDataId
            {
                get { return scenarioBattle.id; }
            }
        }

        [Serializable]
        public class UserScenario
        {
            public int id;
            public EntityStatus status; // AVAIL UNAVAIL COMPLETED
            public StaticDataLink scenario = new StaticDataLink();
            public List<UserScenarioBattle> userBattles = new List<UserScenarioBattle>();

            public int GetScenarioStaticDataId
            {
                get { return scenario.id; }
            }
        }

        [Serializable]
        public class UserScenarioEnv
        {
            public List<UserScenario> env = new List<UserScenario>();

            public void Clear()
            {
                env.Clear();
            }
        }
    }
}
