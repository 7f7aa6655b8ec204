using System;
using System.Collections.Generic;
using GaltanoNativeIAP;

namespace MelmeVio.Data
{
    /// <summary>
    /// A shop offer: a store product (IAP, productKey set) or bought with in-game currency (price).
    /// remaining is how many seconds it was still on offer when the player's shop was fetched.
    /// </summary>
    [Serializable]
    public class ShopServer : IIAPProduct
    {
        public int id;
        public string name;
        public string productKey = string.Empty;
        public string category;
        /// <summary>
        /// What the offer is; the player's starter pack is their shop's PACK.
        /// </summary>
        public ShopItem_Type type;
        public ShopItem_DisplayType displayType = ShopItem_DisplayType.COLUMN;
        public int displayOrder;
        public string firstRowDescription;
        /// <summary>
        /// Ratio of the offer's former price to its price.
        /// </summary>
        public float multiplier = 1f;
        public long remaining;
        public List<ServerReward> rewards = new List<ServerReward>();
        public ShopItem_PriceType priceType = ShopItem_PriceType.NONE;
        /// <summary>
        /// The price of an IN_GAME_CURRENCY offer, a cost as the server gives one.
        /// </summary>
        public ServerReward price = new ServerReward();

        /// <summary>
        /// The store's price, filled from the store on display.
        /// </summary>
        [NonSerialized]
        public IAPPrice iapPrice = new IAPPrice();

        string IIAPProduct.productKey
        {
            get { return productKey; }
        }

        /// <summary>
        /// The shop table's offer of the same id, which the player's shop refers to; this one when
        /// the table lacks it.
        /// </summary>
        public ShopServer ActualBundle
        {
            get
            {
                ShopCollection shop = StaticDataManager.Instance != null ? StaticDataManager.Instance.GetShopTableData : null;
                ShopServer bundle = null;
                if (shop != null)
                {
                    shop.collection_dict.TryGetValue(id, out bundle);
                }
                return bundle != null ? bundle : this;
            }
        }

        /// <summary>
        /// The id of the first box among the rewards; -1 without one.
        /// </summary>
        public int FirstGachaId
        {
            get
            {
                ServerReward box = rewards.Find(x => x.type == ServerRewardType.GachaBox);
                return box != null ? box.referenceId : -1;
            }
        }

        /// <summary>
        /// Seconds left on offer, counted from when the player's shop was fetched; false once
        /// none are left.
        /// </summary>
        public bool GetAvailableSeconds(out float seconds)
        {
            double elapsed = (MelmeVio.Time.ServerTime.Instance.GetServerTime() - MelmeVio.User.User.Instance.lastUserGetShopAvailable).TotalSeconds;
            seconds = (float)(remaining - elapsed);
            return seconds > 0f;
        }

        /// <summary>
        /// Buys the offer for its price on the server (PUT of its id), which answers the player's
        /// inventory after the sale; the client's inventory takes it before onBought runs. False,
        /// sending nothing, when the player holds less than the price.
        /// </summary>
        public bool TryBuyWithCurrency(Action onBought)
        {
            if (!MelmeVio.User.User.Instance.GetInventory.HasItemsInInventory(price))
            {
                return false;
            }
            RequestUserShopBundlesAvailable request = new RequestUserShopBundlesAvailable(RequestManagerPlayer.Instance);
            request.Init(RequestBase.MethodEnum.put, id);
            request.SetCallbacks((RequestBase r) =>
            {
                MelmeVio.User.User.Instance.GetInventory.OnReceivedUserInventory(r.GetResponsePayload());
                onBought();
            });
            RequestManagerPlayer.Instance.MakeRequest(request);
            return true;
        }

        /// <summary>
        /// Opens the box on the server (PUT of its id); the answer is the array of its rewards.
        /// </summary>
        public static void TryOpenBox(int boxId, RequestBase.RequestCompletionDelegate onSuccess, RequestBase.RequestCompletionDelegate onError)
        {
            RequestGacha request = new RequestGacha(RequestManagerPlayer.Instance);
            request.Init(RequestBase.MethodEnum.put, boxId);
            request.SetCallbacks(onSuccess, onError);
            RequestManagerPlayer.Instance.MakeRequest(request);
        }
    }
}
