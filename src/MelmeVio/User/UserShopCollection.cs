using MelmeVio.Data;

namespace MelmeVio.User
{
    /// <summary>
    /// The shop offers open to the player, by id; kept in a file of its own.
    /// </summary>
    public class UserShopCollection : ShopCollection
    {
        public UserShopCollection()
        {
            fileName = "UserShopCollection";
        }
    }
}
