using System.IO;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// Data the server sends, kept as a JSON file named fileName under persistentDataPath each
    /// time it arrives. Load reads the last kept copy back, for play without the server.
    /// </summary>
    public abstract class ServerDataCache
    {
        protected string fileName;

        /// <summary>
        /// The held data as the JSON that ConstructFromString reads.
        /// </summary>
        protected abstract string GetCacheData();

        protected abstract void ConstructFromString(string str);

        string CachePath
        {
            get { return Path.Combine(Application.persistentDataPath, fileName + ".json"); }
        }

        /// <summary>
        /// Subclasses parse str first, then call this to keep what they hold.
        /// </summary>
        public virtual void OnReceivedDataFromServer(string str)
        {
            File.WriteAllText(CachePath, GetCacheData());
        }

        /// <summary>
        /// Without a kept copy the data stays as it is.
        /// </summary>
        public void Load()
        {
            if (File.Exists(CachePath))
            {
                ConstructFromString(File.ReadAllText(CachePath));
            }
        }
    }
}
