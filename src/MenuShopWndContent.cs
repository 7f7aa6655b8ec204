/*
 * Builds and runs the shop menu. GetCategories groups the user's shop bundles by category, with
 * empty names becoming "Default", in display order. OnOpen turns these into list rows with the
 * daily-deals row first, and switches row input on or off by tutorial step. A product with a store
 * key starts an in-app purchase guarded by bInIAPPurchase. Its result arrives in OnBuyIapProduct
 * through a listener added in OnOpen and removed in OnClose. A product without a store key opens a
 * gacha or bundle popup. A successful purchase hands the rewards to the inventory and reopens the
 * shop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using MelmeVio.User;
using MelmeVio.Data;
using GaltanoNativeIAP;

public class MenuShopWndContent : MainFrameTemplateWndContent 
{
    /// <summary>
    /// Shop bundles that share one category. Name and DisplayType read the first entry, so they
    /// need at least one entry; GetCategories creates a category only while adding an entry to it.
    /// </summary>
    public class Category
    {
        public List<ShopServer> entries;

        public Category()
        {
            this.entries = new List<ShopServer>();
        }

        public string Name
        {
            get
            {
                return this.entries[0].category;
            }
        }

        public ShopItem_DisplayType DisplayType
        {
            get
            {
                return this.entries[0].displayType;
            }
        }
    }

    public ShopCtrlList shopList;

    /// <summary>
    /// True from the moment a store purchase is requested until its result arrives, so a second buy
    /// request is ignored in between.
    /// </summary>
    private bool bInIAPPurchase = false;
    /// <summary>
    /// Bundle the pending purchase belongs to; a store result that arrives while this is null is
    /// ignored.
    /// </summary>
    private ShopServer activeBuyShopServer;
  
    private List<MenuShopWndContent.Category> GetCategories()
    {
        List<ShopServer> shopProds = new List<ShopServer>();
        foreach (ShopServer shopServerItem in MelmeVio.User.User.Instance.GetShopInventory.AsCollection().collection_dict.Values)
        {
            // Each inventory entry contributes its ActualBundle, not itself.
            shopProds.Add(shopServerItem.ActualBundle);
        }

        // Sorting by ascending displayOrder here fixes the order in which categories first appear,
        // so each category takes the place of its lowest-ordered bundle. Example: orders 5 (A), 2
        // (B), 7 (A) give categories B then A.
        shopProds.Sort((c1, c2) =>
        {
            return c1.displayOrder - c2.displayOrder;
        });

        Dictionary<string, Category> catDict = new Dictionary<string, Category>();
        List<Category> catList = new List<Category>();

        foreach (ShopServer shopServBundle in shopProds)
        {
            Category cat;
            string shopServCategory = shopServBundle.category == null || shopServBundle.category.Length == 0 ? "Default" : shopServBundle.category;
            // TryGetValue leaves cat null for an unseen category, which creates it and adds it to
            // both the lookup and the ordered list.
            catDict.TryGetValue(shopServCategory, out cat);
            if (cat == null)
            {
                var newCat = new Category();
                catDict.Add(shopServCategory, newCat);
                cat = newCat;
                catList.Add(cat);
            }
            cat.entries.Add(shopServBundle);
        }

        foreach(Category catEntry in catList)
        {
            catEntry.entries.Sort((c1, c2) =>
            {
                return c1.displayOrder - c2.displayOrder;
            });
        }

        return catList;
    }

    public override void OnOpen()
    {
        LocalSettings.ShowDailyDealNotification = false;
        activeBuyShopServer = null; bInIAPPurchase = false;
        // Subscribed before the list is built; OnClose removes this listener.
        IAPManager.Instance.m_user.onBuyProduct.AddListener(OnBuyIapProduct);

        base.OnOpen();

        shopList.Clear();
        bool isColumnFirst = false;
        var categ = GetCategories();
        Category cat;
        int firstGachaSlot = 0;
        for (int x = 0; x < categ.Count; x++)
        {
            cat = categ[x];
            for (int i = 0; i < cat.entries.Count; i++)
            {                
                // The daily-deals row is added once, ahead of the first shop row; firstGachaSlot
                // stays 0, so only isColumnFirst limits it.
                if (!isColumnFirst && firstGachaSlot == 0)
                {
                    shopList.AddItem(new ShopListItemDailyDealsData(RequestDailyDeals.CachedInfo), false);
                    isColumnFirst = true;
                }

                switch (cat.DisplayType)
                {
                    case ShopItem_DisplayType.COLUMN:
                        shopList.AddItem(new ShopListItemColumnData(cat.Name, cat.entries[i], i == 0), false);
                        break;
                    case ShopItem_DisplayType.GRID:
                        ShopServer bundlePack1 = cat.entries[i];
                        // GRID rows hold two bundles each, and an odd count leaves the last row's
                        // second slot null. Example: 3 entries give rows (0,1) and (2,null),
                        // because the i++ here plus the loop step moves i by two.
                        ShopServer bundlePack2 = ((i + 1 < cat.entries.Count) ? cat.entries[i + 1] : null);
                        shopList.AddItem(new ShopListItemDoubleRowData(cat.Name, bundlePack1, bundlePack2, i == 0), false);
                        i++;
                        break;
                }
            }
        }

        // With no bundles at all the loop never adds the daily-deals row, so it is added here on
        // its own.
        if (!isColumnFirst)
        {
            shopList.AddItem(new ShopListItemDailyDealsData(RequestDailyDeals.CachedInfo), false);
        }

        Rect2D.RefreshLayout(false);
        foreach (Gfx2DListItem item in shopList.itemList)
        {
            ShopListItem shopListItem = item as ShopListItem;
            shopListItem.RefreshItem();
        }

        // In the tap-on-free-deal step all rows lose input, as they do in the steps
        // ShouldShopListHaveInput lists; every other step gets input.
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.DAILY_DEALS_TAP_ON_FREE_DEAL)
        {
            shopList.DeactivateAllElementsInput();
        }
        else if (!ShouldShopListHaveInput(TutorialManager.Instance.CurrentMenuTutorialStep))
        {
            shopList.DeactivateAllElementsInput();
        }
        else
        {
            shopList.ActivateAllElementsInput();
        }

        shopList.ComputePageOffsets();

        Statistics.SendEventAdjust(Statistics.AdjustEventType.ShopVisit, null);
    }

    public override void OnOpenComplete()
    {
        this.activeBuyShopServer = null;

        // The free-box stage starts only while canActivateTutorial is on, and it checks other menu
        // tutorials as its callback. Otherwise they are checked here only when no menu tutorial is
        // active.
        if (TutorialManager.canActivateTutorial && TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.SHOP_FREE_BOX_DONE)
        {
            TutorialManager.Instance.StartFirstStage(TutorialMenuStep.SHOP_FREE_BOX_DONE, CheckOtherMenuTutorials);
        }
        else if (!TutorialManager.Instance.IsMenuTutorialActive())
        {
            CheckOtherMenuTutorials();
        }

        Setup(MainMenuItemType.MenuShop);

        CheckBadgesForCardsButton();

        base.OnOpenComplete();
    }

    public override void OnClose()
    {
        IAPManager.Instance.m_user.onBuyProduct.RemoveListener(OnBuyIapProduct);

        base.OnClose();
    }

    public override void OnKeyBackPressed()
    {
        if (!TutorialManager.Instance.IsMenuTutorialActive())
        {
            //we mustn't close this window if request is in pending(we are waiting to receive server response)
            if (UIManager.Instance.IsConnectingFeedbackOnScreen())
            {
                return;
            }
            
            // When IsWindowIdFirst reports the shop, back opens the saga battles menu; when it
            // reports the open-box menu nothing happens; otherwise the window closes.
            if (WindowManager.Instance.IsWindowIdFirst("shopMenu"))
            {
                WindowManager.Instance.OpenSagaBattlesMenuAsync();
            }
            else if (!WindowManager.Instance.IsWindowIdFirst("openBoxMenu"))
            {
                WindowManager.Instance.CloseWindow();
            }
            
        }
    }

    /// <summary>
    /// The tutorial steps listed here take input away from the shop rows; every other step leaves
    /// it on.
    /// </summary>
    private bool ShouldShopListHaveInput(TutorialMenuStep step)
    {
        switch (step)
        {
            case TutorialMenuStep.UPGARDE_TUT_GO_TO_CARDS:
            case TutorialMenuStep.DECK_EDIT_TUT_GO_TO_CARDS:
            case TutorialMenuStep.SHOP_FREE_BOX_DONE:
               
                return false;

            default:
                return true;
        }
    }

    public void CheckBadgesForCardsButton()
    {
        m_bottomContainer.GetBottomMenuButton(MainMenuItemType.MenuCards).CheckBadges();
    }

    public void CheckOtherMenuTutorials()
    {
        if (m_bottomContainer == null)
        {
            return;
        }

        bool activateTut = m_bottomContainer.CheckMenuTutorial(MainMenuItemType.MenuShop);

        // Rows lose input only when a bottom-menu tutorial was activated and the current step is
        // one ShouldShopListHaveInput lists.
        if(activateTut && !ShouldShopListHaveInput(TutorialManager.Instance.CurrentMenuTutorialStep))
        {
            shopList.DeactivateAllElementsInput();
        }
        else
        {
            shopList.ActivateAllElementsInput();
        }
    }

    public void OnBuyProduct(MelmeVio.Data.ShopServer _shopProduct)
    {
        activeBuyShopServer = _shopProduct;

        if(AudioManager.Instance != null && AudioManager.Instance.btnDownSfx != null)
        {
            AudioManager.Instance.btnDownSfx.Play();
        }

        Debug.Log("MenuShopWndContent.OnBuyProduct -> " + _shopProduct.name);

        string idOnAppStore = _shopProduct.productKey;
        // A non-empty store key means a paid in-app product; an empty one means the bundle is
        // bought in the game through a popup.
        if (idOnAppStore.Length > 0)
        {
            if (!bInIAPPurchase)
            {
                bInIAPPurchase = true;
                IAPManager.Instance.BuyProduct(_shopProduct);
                // The connection widget stays up until OnBuyIapProduct hides it.
                UIManager.Instance.connectionWidget.Show(true);
            }
            else
            {
                Debug.Log("Already processing IAP!");
            }
        }
        else
        {
            //open gacha buy
            if (_shopProduct.rewards.Exists(srw => srw.type == ServerRewardType.GachaBox))
            {
                WindowManager.Instance.OpenWindow("gachaDetailsPopup", false, new MenuGachaDetailsWndContext() { gachaBoxShop = _shopProduct });
            }
            else
            {
                WindowManager.Instance.OpenWindow("shopBuyBundleMenu", false, new MenuShopBuyBundleWndContext() { shopBundle = _shopProduct });
            }
        }
    }

    private void OnBuyIapProduct(string _productId, string _gameSpecificData, string _errorDesc, int _errorCode)
    {
        if (this.activeBuyShopServer == null)
        {
            return;
        }

        // An error code of -1 is the success path; any other code is logged and reported as an
        // in-app purchase error.
        if (_errorCode == -1)
        {
            string[] _ids = _productId.Split('.');

            User.Instance.GetInventory.TransferRewards(this.activeBuyShopServer);

            // The bundle's cost string is parsed to a number for the purchase event, along with
            // its display currency.
            Statistics.SendEventAdjust(Statistics.AdjustEventType.Purchase, new Statistics.AdjustPrice() { amount = double.Parse(this.activeBuyShopServer.iapPrice.cost), currency = this.activeBuyShopServer.iapPrice.displayCurrency });

            this.onUpdateInterface.Invoke();

            WindowManager.Instance.OpenShopMenuAsync();
        }
        else
        {
            Debug.LogError("----------------IAP ERROR----------------\n" + "errorCode:" + _errorCode + "\nerrorDesc:" + _errorDesc);
            Statistics.SendIapError(_productId, _errorCode + ":" + _errorDesc);
        }

        // Runs after both success and error, so the widget, the purchase flag and the active
        // bundle are reset for the next purchase.
        UIManager.Instance.connectionWidget.Show(false);
        bInIAPPurchase = false;
        this.activeBuyShopServer = null;
    }
}
