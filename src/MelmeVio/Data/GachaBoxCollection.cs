using System;
using UnityEngine;

namespace MelmeVio.Data
{
    /// <summary>
    /// A box: its name, how many cards it gives, and the client id of its ProductAsset.
    /// </summary>
    [Serializable]
    public class GachaBoxElement
    {
        public int id;
        public string name;
        public int totalCards;
        public string clientId;
    }

    public class GachaBoxCollection : ServerDataCache
    {
        GachaBoxCollectionEnvelope env = new GachaBoxCollectionEnvelope();

        public GachaBoxCollection()
        {
            fileName = "GachaBoxCollection";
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

        /// <summary>
        /// Null when the box is unknown.
        /// </summary>
        public GachaBoxElement GetGachaDefinitionForId(int id)
        {
            return env.collection.Find(x => x.id == id);
        }

        /// <summary>
        /// The box's ProductAsset; null when the box or its product is unknown.
        /// </summary>
        public ProductAsset GetProductAssetForGacha(int id)
        {
            GachaBoxElement box = GetGachaDefinitionForId(id);
            return box != null ? LevelManager.Instance.productsAsset.FindProductById(box.clientId) : null;
        }
    }
}
