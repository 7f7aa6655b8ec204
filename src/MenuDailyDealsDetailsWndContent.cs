/*
 * Opens the detail window for one daily deal, taken from the window context. It finds the deal's
 * product by client id, instantiates its full UI prefab, and shows the free or paid section. For
 * an unclaimed paid deal it also shows the price and a currency icon. CollectDeal asks the shop to
 * claim the deal; on success it opens the shop menu and continues the daily-deals tutorial when it
 * is at its done step.
 */
using UnityEngine;
using MelmeVio.User;
using MelmeVio.Utils;

public class MenuDailyDealsDetailsWndContent : MenuWindowContent
{
    [Header("Menu Daily Deals Details")]
    public Gfx2DMesh_Text title;
    public Gfx2DRect contentHolder;
    public Gfx2DMesh_Text priceValue;
    public Gfx2DRect priceCurrencyHolder ;
    public Gfx2DRect itemFree;
    public Gfx2DRect itemPaid;

    private Deal cachedDeal;
    private ProductAsset product;
    private DailyDealsProductUI productUI;

    public override void OnOpen()
    {
        base.OnOpen();

        MenuDailyDealsDetailsWndContext ctx = GetContext<MenuDailyDealsDetailsWndContext>();
        // Without a context or a deal the window stays empty.
        if(ctx == null)
        {
            return;
        }

        cachedDeal = ctx.deal;

        if ( cachedDeal == null )
        {
            return;
        }
        Rect2D.RefreshLayout();

        // find item from inventory
        product = LevelManager.Instance.productsAsset.FindProductById(ctx.deal.clientId);
        if (product != null && product.uiFullPrefabRes != null)
        {
            // set title
            title.SetText(cachedDeal.name);
            // setup detail ui
            GameObject uiPrefabObj = product.uiFullPrefabRes.Acquire();
            if (uiPrefabObj != null)
            {
                Gfx2DRect obj = GameObject.Instantiate(uiPrefabObj, contentHolder.transform).GetComponent<Gfx2DRect>();
                obj.gameObject.SetActive(true);
                productUI = obj.GetComponent<DailyDealsProductUI>();
                productUI.SetProduct(cachedDeal, EntityListItemData.OwnerType.DETAILS_WITH_INFO, true);
                productUI.Rect2D.RefreshLayout();

                // A cost of type Unknown marks a free deal.
                bool isFree = (cachedDeal.costs.type == MelmeVio.Data.ServerRewardType.Unknown);
                itemFree.gameObject.SetActive(isFree);
                itemPaid.gameObject.SetActive(!isFree);

                // Price and currency icon are shown only for paid deals not yet claimed. The icon
                // prefab comes from the product asset held in the cost's obj field.
                if ( !ctx.deal.claimed && !isFree )
                {
                    priceValue.SetText(cachedDeal.costs.count.ToString());
                    Reward reward = (Reward) cachedDeal.costs;
                    ProductAsset productAsset = (ProductAsset) reward.obj;
                    if (productAsset != null)
                    {
                        // instantiate UI and set as parent
                        GameObject currency = GameObject.Instantiate(productAsset.uiPrefabVerySmall);
                        if (currency != null)
                        {
                            currency.transform.SetParent(priceCurrencyHolder.transform);
                        }
                    }
                }
            }
        }
    }

    public void CollectDeal()
    {
        ShopManager.Instance.ClaimDeal(cachedDeal.dealId, OnItemClaimed);
    }

    public void OnItemClaimed(bool isOk)
    {
        // A failed claim does nothing, and the window stays open.
        if(isOk)
        {
            WindowManager.Instance.OpenShopMenuAsync();
            if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DAILY_DEALS_DONE) TutorialManager.Instance.StartFirstStage(TutorialMenuStep.DAILY_DEALS_DONE, null);
        }
    }
}
