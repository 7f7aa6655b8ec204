using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// The shop's offers, by id.
    /// </summary>
    public class ShopCollection : ServerDataCache
    {
        [Serializable]
        public class ShopEnv
        {
            public List<ShopServer> collection = new List<ShopServer>();
        }

        ShopEnv env = new ShopEnv();
        public Dictionary<int, ShopServer> collection_dict = new Dictionary<int, ShopServer>();

        public ShopCollection()
        {
            fileName = "ShopCollection";
        }

        protected override string GetCacheData()
        {
            return JsonUtility.ToJson(env, true);
        }

        protected override void ConstructFromString(string str)
        {
            env.collection.Clear();
            JsonUtility.FromJsonOverwrite(str, env);
            collection_dict.Clear();
            foreach (ShopServer shopServer in env.collection)
            {
                collection_dict[shopServer.id] = shopServer;
            }
        }

        public override void OnReceivedDataFromServer(string str)
        {
            ConstructFromString("{\"collection\": " + str + "}");
            base.OnReceivedDataFromServer(str);
        }
    }
}
