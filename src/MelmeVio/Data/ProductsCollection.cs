using System;

namespace MelmeVio.Data
{
    /// <summary>
    /// A product row of the server (currency, item, avatar, special item): its server id and the
    /// id of the client's ProductAsset.
    /// </summary>
    [Serializable]
    public class ServerProduct
    {
        public int id;
        public string clientId;
    }

    /// <summary>
    /// Serves several tables; the file name given tells them apart.
    /// </summary>
    public class ProductsCollection : ServerDataCollection<ServerProductEnvelope>
    {
        public ProductsCollection(string _fileName)
        {
            fileName = _fileName;
        }

        public ServerProductEnvelope Data
        {
            get { return env; }
        }

        /// <summary>
        /// The client id (ProductAsset.id) of a server id; empty when unknown.
        /// </summary>
        public string GetResourcePathForProduct(int id)
        {
            ServerProduct product = env.collection.Find(x => x.id == id);
            return product != null ? product.clientId : string.Empty;
        }

        /// <summary>
        /// The server id of a client id; -1 when unknown.
        /// </summary>
        public int GetIdForClientId(string clientId)
        {
            ServerProduct product = env.collection.Find(x => x.clientId == clientId);
            return product != null ? product.id : -1;
        }
    }
}
