using System;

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

    public class GachaBoxCollection : ServerDataCollection<GachaBoxCollectionEnvelope>
    {
        public GachaBoxCollection()
        {
            fileName = "GachaBoxCollection";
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
