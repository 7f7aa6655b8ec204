namespace MelmeVio.User
{
    /// <summary>
    /// The player's shop: the offers open to them, once the server sent them (or, without the
    /// server, as last kept).
    /// </summary>
    public class ShopInventory
    {
        UserShopCollection collection = new UserShopCollection();

        public bool HasUserShopData { get; private set; }

        public UserShopCollection AsCollection()
        {
            return collection;
        }

        public void OnReceivedUserShopInventory(string payload)
        {
            collection.OnReceivedDataFromServer(payload);
            HasUserShopData = true;
        }

        public void LoadFakeData()
        {
            collection.Load();
            HasUserShopData = true;
        }
    }
}
