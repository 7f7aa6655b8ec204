/*
 * Keeps currency amounts keyed by server item id on top of the InventoryEntity store. Product
 * assets use client ids, so every ProductAsset overload first converts through the currencies
 * table in StaticDataManager before calling the int-keyed base method. Server ids for gold and
 * diamonds come from SystemSettings.
 */
using MelmeVio.Data;
using System.Collections.Generic;

namespace MelmeVio.User
{
    public class CurrenciesInventory : InventoryEntity
    {
        public CurrenciesInventory() { }



        public int CurrencyCoinsAmount
        {
            get
            {
                return GetEntityAmount(SystemSettings.Instance.GetItemGoldServerId);
            }
        }

        public ProductAsset CurrencyCoinsProduct
        {
            get
            {
                return GetProductForItemId(SystemSettings.Instance.GetItemGoldServerId);
            }
        }

        public int CurrencyDiamondsAmount
        {
            get
            {
                return GetEntityAmount(SystemSettings.Instance.GetItemDiamondServerId);
            }
        }

        public ProductAsset CurrencyDiamondsProduct
        {
            get
            {
                return GetProductForItemId(SystemSettings.Instance.GetItemDiamondServerId);
            }
        }


        /// <summary>
        /// Server ids that resolve to the same client id are merged into one entry. For example,
        /// keys 5 and 7 both mapping to one product with amounts 10 and 3 yield a single entry with
        /// amount 13.
        /// </summary>
        public void GetItemProductList(out List<ProductAmount> outList)
        {
            outList = new List<ProductAmount>();
            foreach (int key in entity_dic.Keys)
            {
                string clientId = StaticDataManager.Instance.GetCurrenciesTableData.GetResourcePathForProduct(key);
                ProductAmount prod = outList.Find(x => x.product.id == clientId);
                if (prod == null)
                {
                    prod = new ProductAmount() { product = GetProductForItemId(clientId), amount = entity_dic[key] };
                    outList.Add(prod);
                }
                else
                {
                    prod.amount += entity_dic[key];
                }
            }
        }



        public int GetEntityAmount(ProductAsset prod)
        {
            int key = StaticDataManager.Instance.GetCurrenciesTableData.GetIdForClientId(prod.id);
            return GetEntityAmount(key);
        }

        public ProductAsset GetProductForItemId(string clientId)
        {
            // A client id is resolved to its asset through the products asset held by
            // LevelManager.
            ProductAsset prod = LevelManager.Instance.productsAsset.FindProductById(clientId);
            return prod;
        }

        public ProductAsset GetProductForItemId(int serverId)
        {
            string clientId = StaticDataManager.Instance.GetCurrenciesTableData.GetResourcePathForProduct(serverId);
            return GetProductForItemId(clientId);
        }

        public void AddEntity(ProductAsset prod, int count)
        {
            // The same client-to-server conversion as GetEntityAmount, so adding and removing hit
            // the key that amounts are read from.
            int key = StaticDataManager.Instance.GetCurrenciesTableData.GetIdForClientId(prod.id);
            AddEntity(key, count);
        }

        public void RemoveEntityOfId(ProductAsset prod, int count)
        {
            int key = StaticDataManager.Instance.GetCurrenciesTableData.GetIdForClientId(prod.id);
            RemoveEntityOfId(key, count);
        }
    }
}
