using System;
using System.Collections.Generic;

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

    public class GameSettingsCollection : ServerDataCollection<GameSettingEnv>
    {
        Dictionary<string, GameSetting> collection_dict = new Dictionary<string, GameSetting>();

        public GameSettingsCollection()
        {
            fileName = "GameSettingsCollection";
        }

        protected override void ConstructFromString(string str)
        {
            base.ConstructFromString(str);
            // A key sent twice keeps its last value.
            collection_dict.Clear();
            foreach (GameSetting setting in env.collection)
            {
                collection_dict[setting.key] = setting;
            }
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
