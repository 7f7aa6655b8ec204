using System;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// A scenario battle row of the server; the game's own data comes from its assets, so only the id is
    /// read.
    /// </summary>
    [Serializable]
    public class ServerScenarioBattle
    {
        public int id;
    }

    public class ScenarioBattlesCollection : ServerDataCache
    {
        ScenarioBattlesCollectionEnvelope env = new ScenarioBattlesCollectionEnvelope();

        public ScenarioBattlesCollection()
        {
            fileName = "ScenarioBattlesCollection";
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
    }
}
