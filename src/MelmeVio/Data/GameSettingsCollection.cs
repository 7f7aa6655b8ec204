using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// One server setting: its name and its value as text.
    /// </summary>
    [Serializable]
    public class GameSetting
    {
        public string key;
        public string value;
    }

    public class GameSettingsCollection : ServerDataCache
    {
        GameSettingEnv env = new GameSettingEnv();
        Dictionary<string, GameSetting> collection_dict = new Dictionary<string, GameSetting>();

        public GameSettingsCollection()
        {
            fileName = "GameSettingsCollection";
        }

        protected override string GetCacheData()
        {
            return JsonUtility.ToJson(env, true);
        }

        protected override void ConstructFromString(string str)
        {
            env.collection.Clear();
            JsonUtility.FromJsonOverwrite(str, env);
            // A key sent twice keeps its last value.
            collection_dict.Clear();
            foreach (GameSetting setting in env.collection)
            {
                collection_dict[setting.key] = setting;
            }
        }

        public override void OnReceivedDataFromServer(string str)
        {
            // The server sends a bare array, which JsonUtility reads only under a field.
            ConstructFromString("{\"collection\": " + str + "}");
            base.OnReceivedDataFromServer(str);
        }

        /// <summary>
        /// The default comes back for a key the server did not send.
        /// </summary>
        public string GetValueForKey(string key, string defaultValue)
        {
            GameSetting setting;
            return collection_dict.TryGetValue(key, out setting) ? setting.value : defaultValue;
        }
    }
}
