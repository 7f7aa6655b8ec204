using System;
using MelmeVio.Data;

namespace MelmeVio.User
{
    /// <summary>
    /// The player's starter pack offer (User.GetStarterPackManager): the PACK of their shop while it
    /// is on offer and not bought (LocalSettings.ShowStarterPackIcon). Its window opens by itself
    /// until it has been shown once (LocalSettings.ShowStarterPackDetails), then from the menu's
    /// starter pack icon.
    /// </summary>
    public class StarterPack
    {
        public const string windowId = "starterPackMenu";

        /// <summary>
        /// The offer to show, or null.
        /// </summary>
        public ShopServer Offer
        {
            get
            {
                if (!LocalSettings.ShowStarterPackIcon)
                {
                    return null;
                }
                float seconds;
                foreach (ShopServer offer in User.Instance.GetShopInventory.AsCollection().collection_dict.Values)
                {
                    if (offer.ActualBundle.type == ShopItem_Type.PACK && offer.GetAvailableSeconds(out seconds))
                    {
                        return offer;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Fetches the player's shop (while the pack is not bought) and opens the offer's window
        /// when its details were never shown; otherwise runs onNotShown.
        /// </summary>
        public void Check(Action onNotShown)
        {
            if (!LocalSettings.ShowStarterPackIcon)
            {
                onNotShown();
                return;
            }
            User.Instance.GetUserShopInventory(delegate
            {
                MainMenuTopContainer.DoUpdateInterface();
                if (!LocalSettings.ShowStarterPackDetails || !OpenWindow())
                {
                    onNotShown();
                }
            }, false);
        }

        /// <summary>
        /// Opens the offer's window; false when there is no offer.
        /// </summary>
        public bool OpenWindow()
        {
            ShopServer offer = Offer;
            if (offer == null)
            {
                return false;
            }
            WindowManager.Instance.OpenWindow(windowId, false, new MenuStarterPackWndContext { starterPackBoxShop = offer });
            return true;
        }
    }
}
