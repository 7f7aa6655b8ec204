/*
 * Fills a daily-deal tile from a Deal record: background, title, reward picture, reward count,
 * button state and, for paid deals not yet claimed, a price with a currency icon. SetProduct is
 * the only entry point. What it shows hangs on two flags: whether the deal is free and whether it
 * was claimed. When disableBkgComponents is set, the title, backgrounds, button states and price
 * are hidden together.
 */
using UnityEngine;
using MelmeVio.Data;

public class DailyDealsProductUI : ProductUI
{
    [Header("Background")]
    public Gfx2DRect bkgFree;
    public Gfx2DRect bkgPaid;

    [Header("Title")]
    public Gfx2DMesh_Text title;

    [Header("Representation Holder")]
    public Gfx2DRect representationHolder;

    [Header("Item Count")]
    public Gfx2DMesh_Text itemCount;

    [Header("Item Button")]
    public Gfx2DRect itemFree;
    public Gfx2DRect itemActive;
    public Gfx2DRect itemCollected;
    public Gfx2DMesh_Text priceValue;
    public Gfx2DRect priceCurrencyHolder;

    public GameObject cardItemPrefab;

    UICardInstance    cardInstance;
    Gfx2DRect          cardItemObj;

    public void SetProduct(Deal dealData, EntityListItemData.OwnerType ownerType, bool disableBkgComponents = false)
    {
        // A deal counts as free when its cost has the Unknown reward type. Every free/paid branch
        // below reads this one value.
        bool isFree = dealData.costs.type == ServerRewardType.Unknown;
        ProductAsset productAsset = LevelManager.Instance.productsAsset.FindProductById(dealData.clientId);

        if (title != null)
        {
            title.gameObject.SetActive(!disableBkgComponents);
            title.SetText(dealData.name);
        }

        bkgFree.gameObject.SetActive(!disableBkgComponents && isFree);
        bkgPaid.gameObject.SetActive(!disableBkgComponents && !isFree);

        // Currency rewards show the product's small UI prefab. Any other reward is treated as a
        // card and resolved through the card tables.
        if (dealData.reward.IsServerRewardOfTypeCurrency())
        {
            //Currency representation
            var itemObj = GameObject.Instantiate(productAsset.uiPrefabSmall, representationHolder.transform).GetComponent<Gfx2DRect>();
            itemObj.gameObject.SetActive(true);
        }
        else
        {
            var cardAsset = CardManager.Instance.FindAvailableCard(dealData.reward.referenceId);
            // The reward's card is mapped to the card id for the current level and then looked up
            // again, so the tile shows that card rather than the raw reference. If that lookup
            // fails, nothing is drawn in the holder.
            var currentCardAsset = ((MelmeVio.Data.StaticDataManager.Instance.GetCardsTableData.GetCurentLevelCardIdForCard(cardAsset)));

            var actualCardAsset = CardManager.Instance.FindAvailableCard(currentCardAsset);

            //Card representation
            if (actualCardAsset != null)
            {
                cardInstance = new UICardInstance();
                cardInstance.InitCardAsset(actualCardAsset);

                CardFullItemData itemData = new CardFullItemData(cardInstance, ownerType);

                if (itemData != null && cardItemPrefab != null)
                {
                    cardItemObj = GameObject.Instantiate(cardItemPrefab, representationHolder.transform).GetComponent<Gfx2DRect>();
                    cardItemObj.gameObject.SetActive(true);
                    cardItemObj.transform.SetParent(representationHolder.transform);
                    // The card prefab is stretched to the holder's size before the layout refresh,
                    // so it fills the slot whatever its authored size.
                    cardItemObj.GetComponent<Gfx2DRect>().size = representationHolder.size;
                    cardItemObj.RefreshLayout();

                    var cardListItem = cardItemObj.GetComponent<CardFullWithUIDetailsItem>();
                    if (cardListItem != null)
                    {
                        cardListItem.SetItem(itemData);
                    }
 
                    cardListItem.Rect2D.RefreshLayout();                    
                }
            }
        }

        // A reward count of 5 shows as "5X".
        itemCount.SetText(dealData.reward.count + "X");

        // Unless disabled, exactly one button state is visible: collected when claimed, otherwise
        // free or active depending on the cost.
        itemCollected.gameObject.SetActive(!disableBkgComponents && dealData.claimed);
        itemFree.gameObject.SetActive(!disableBkgComponents && !dealData.claimed && isFree);
        itemActive.gameObject.SetActive(!disableBkgComponents && !dealData.claimed && !isFree);

        if (!disableBkgComponents && !dealData.claimed && !isFree)
        {
            priceValue.SetText(dealData.costs.count.ToString());

            //Price holder
            var reward = (Reward)dealData.costs;
            var productData = (ProductAsset)reward.obj;

            if (productData != null)
            {
                var itemObj = Instantiate(productData.uiPrefabVerySmall);
                if (itemObj != null)
                {
                    itemObj.transform.SetParent(priceCurrencyHolder.transform);
                }
            }
        }
    }
}
