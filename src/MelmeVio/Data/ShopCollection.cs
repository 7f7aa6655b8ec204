/*
 * Holds the shop table, read from the file named ShopCollection. Once the base class has parsed
 * the text into env, its offers are indexed by id in collection_dict.
 */
using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// The shop's offers, by id.
    /// </summary>
    public class ShopCollection : ServerDataCollection<ShopCollection.ShopEnv>
    {
        [Serializable]
        public class ShopEnv
        {
            public List<ShopServer> collection = new List<ShopServer>();
        }

        public Dictionary<int, ShopServer> collection_dict = new Dictionary<int, ShopServer>();

        public ShopCollection()
        {
            fileName = "ShopCollection";
        }

        protected override void ConstructFromString(string str)
        {
            base.ConstructFromString(str);
            // Clearing first means a reload drops offers that are no longer sent; for a duplicate
            // id, the last offer wins.
            collection_dict.Clear();
            foreach (ShopServer shopServer in env.collection)
            {
                collection_dict[shopServer.id] = shopServer;
            }
        }
    }
}
