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

    /// <summary>
    /// A table the server sends as a bare array. JsonUtility reads an array only under a field, so
    /// the table is held in env, whose "collection" field takes it.
    /// </summary>
    public abstract class ServerDataCollection<E> : ServerDataCache where E : new()
    {
        protected E env = new E();

        protected override string GetCacheData()
        {
            return JsonUtility.ToJson(env, true);
        }

        protected override void ConstructFromString(string str)
        {
            env = JsonUtility.FromJson<E>(str);
        }

        public override void OnReceivedDataFromServer(string str)
        {
            ConstructFromString("{\"collection\": " + str + "}");
            base.OnReceivedDataFromServer(str);
        }
    }
}
