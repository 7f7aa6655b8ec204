/*
 * Shows one daily deal as a list row and handles a tap on it. ItemDailyDealData carries the Deal.
 * SetItem looks up the deal's product by clientId and, when that product has a full UI prefab,
 * instantiates it under productParent and gives it the deal as claimed or selectable. A tap on an
 * unclaimed, selectable row first advances the daily-deals tutorial. It then claims a currency
 * reward straight through the shop, or opens the confirm popup for any other reward. A successful
 * claim opens the shop menu.
 */
using System;
using UnityEngine;
using MelmeVio;
using MelmeVio.Data;
using MelmeVio.User;

public class ItemDailyDealData : Gfx2DListItemData
{
    public Deal item;

    public ItemDailyDealData(Deal _item)
    {
        item = _item;
    }
}

public class ItemDailyDeal : Gfx2DListItem
{
    ProductAsset product;

    public Gfx2DRect productParent;

    [NonSerialized]
    public DailyDealsProductUI productUI;

    public override void SetItem(Gfx2DListItemData _data)
    {
        base.SetItem(_data);

        ItemDailyDealData ddata = data as ItemDailyDealData;

        Rect2D.RefreshLayout();

        product = LevelManager.Instance.productsAsset.FindProductById(ddata.item.clientId);

        if (product != null && product.uiFullPrefabRes != null)
        {
            GameObject prefab = product.uiFullPrefabRes.Acquire();
            if (prefab != null)
            {
                Gfx2DRect rect = Instantiate<GameObject>(prefab, productParent.transform).GetComponent<Gfx2DRect>();
                rect.gameObject.SetActive(true);
                productUI = rect.GetComponent<DailyDealsProductUI>();

                // The claimed flag picks the owner type, so a claimed deal's view is set up as
                // claimed rather than selectable.
                productUI.SetProduct(ddata.item, ddata.item.claimed ? EntityListItemData.OwnerType.DAILY_DEALS_CLAIMED : EntityListItemData.OwnerType.DAILY_DEALS_SELECTABLE, false);
                productUI.Rect2D.RefreshLayout();
            }
        }
    }

    public void OnItemPressed(Gfx2DListItem _item)
    {
        if (_item == null || _item.data == null)
        {
            return;
        }

        Deal deal = (_item.data as ItemDailyDealData).item;

        if (deal == null || deal.claimed)
        {
            return;
        }

        if (!isSelectable)
        {
            return;
        }

        // In the tap-on-free-deal step the step is validated and DAILY_DEALS_DONE is activated;
        // OnItemClaimed checks for that step to start the next stage.
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DAILY_DEALS_TAP_ON_FREE_DEAL)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.DAILY_DEALS_TAP_ON_FREE_DEAL, false, false, true, false);
            TutorialManager.Instance.ActivateTutorialMenu(TutorialMenuStep.DAILY_DEALS_DONE);
        }

        if (deal.reward.IsServerRewardOfTypeCurrency())
        {
            ShopManager.Instance.ClaimDeal(deal.dealId, OnItemClaimed);
        }
        else
        {
            WindowManager.Instance.OpenWindow("dailyDealsConfirmPopup", false, new MenuDailyDealsDetailsWndContext() { deal = deal });
        }
    }

    /// <summary>
    /// Callback given to ClaimDeal; when it reports failure nothing happens.
    /// </summary>
    public void OnItemClaimed(bool isOk)
    {
        if (isOk)
        {
            WindowManager.Instance.OpenShopMenuAsync();

            if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DAILY_DEALS_DONE)
            {
                TutorialManager.Instance.StartFirstStage(TutorialMenuStep.DAILY_DEALS_DONE);
            }
        }
    }
}
