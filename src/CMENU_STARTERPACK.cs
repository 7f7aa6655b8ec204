/*
 * Runs the starter-pack offer window. On open, it reads a shop pack from the window context,
 * fetches its store price and subscribes to purchase results. It then fills one of two layouts:
 * one for packs without an Energy reward (Init), and one for packs with it (Init1). Both layouts
 * show the pack's box prefab, currency rewards, a featured hero card, rarity counts, the current
 * and pre-discount price, and a countdown that Update refreshes every frame. A successful purchase
 * transfers the rewards, closes this window and opens the box window for the pack's first gacha
 * id; the expiry of the countdown also closes the window. The small list item classes at the end
 * render the currency and rarity rows.
 */
using MelmeVio.Data;
using MelmeVio.Managers;
using MelmeVio.UI;
using MelmeVio.User;
using GaltanoNativeIAP;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MenuStarterPackWndContent : MenuWindowContent
{
    [Header("Menu Starter Pack")]
    public UnityEvent onCloseWindow;
    public GameObject cardItemPrefab;

    [Header("No Tardis Power")]
    public GameObject noTardisHolder;
    public Gfx2DMesh_Text packName;
    public Gfx2DMesh_Text timer;
    public Gfx2DMesh_Text noOfCards;
    public Gfx2DRect boxVisualHolder;
    public Gfx2DListCtrlLite currencyList;
    public Gfx2DListCtrlLite rarityList;
    public Gfx2DRect cardHolder;
    public Gfx2DMesh_Text offerDetails;
    public Gfx2DMesh_Text price;
    public Gfx2DMesh_Text initialPrice;

    [Header("With Tardis Power")]
    public GameObject withTardisHolder;
    public Gfx2DMesh_Text packName1;
    public Gfx2DMesh_Text timer1;
    public Gfx2DMesh_Text noOfCards1;
    public Gfx2DRect boxVisualHolder1;
    public Gfx2DListCtrlLite currencyList1;
    public Gfx2DListCtrlLite rarityList1;
    public Gfx2DRect cardHolder1;
    public Gfx2DMesh_Text offerDetails1;
    public Gfx2DMesh_Text price1;
    public Gfx2DMesh_Text initialPrice1;
    public Gfx2DMesh_Text energyText;
    
    /// <summary>
    /// Pack taken from the window context in OnOpen. It is shared by the layout setup, the purchase
    /// call, the purchase callback and the timer.
    /// </summary>
    private ShopServer cachedShopPack;
    private int gachaBoxId;
    private GachaBoxElement gachaBox;
    private UICardInstance cardInstance;
    private Gfx2DRect rewardItemObj;

    /// <summary>
    /// Callers must open this window with a MenuStarterPackWndContext that carries a pack, because
    /// the Energy lookup below dereferences cachedShopPack without a check.
    /// </summary>
    public override void OnOpen()
    {
        TutorialManager.canActivateTutorial = false;
        LocalSettings.ShowStarterPackDetails = false;
        MenuNotificationsManager.Instance.HideAllMenuNotifications();

        MenuStarterPackWndContext context = GetContext<MenuStarterPackWndContext>();
        this.cachedShopPack = context != null ? context.starterPackBoxShop : null;

        if(this.cachedShopPack != null)
        {
            // The store price is stored on the pack itself. Init later displays it, normalizes its
            // cost string, and the purchase callback parses it for analytics.
            this.cachedShopPack.iapPrice = IAPManager.Instance.GetPrice(cachedShopPack);
        }

        // This subscription is paired with the RemoveListener in OnClose, so callbacks stop once
        // the window closes.
        IAPManager.Instance.m_user.onBuyProduct.AddListener(OnBuyIapProduct);

        // The presence of an Energy reward chooses the layout. Only one holder is activated, and
        // only its matching Init method fills its fields.
        ServerReward reward = cachedShopPack.rewards.Find(x => x.type == ServerRewardType.Energy);

        if(reward == null){
            this.noTardisHolder.SetActive(true);
            this.Init();
        }else{
            this.withTardisHolder.SetActive(true);
            this.Init1();
        }

        

    }
    public override void OnClose()
    {
        IAPManager.Instance.m_user.onBuyProduct.RemoveListener(OnBuyIapProduct);
        base.OnClose();
    }
    /// <summary>
    /// Starts a store purchase only when the pack has a non-empty product key. The connection
    /// widget stays shown until OnBuyIapProduct hides it.
    /// </summary>
    public void BuyStarterPack()
    {
        string productId = cachedShopPack.productKey;
        if (productId.Length > 0)
        {
            IAPManager.Instance.BuyProduct(this.cachedShopPack);
            UIManager.Instance.connectionWidget.Show(true);
        }
    }
    void OnBuyIapProduct(string _productId, string _gameSpecificData, string _errorDesc, int _errorCode)
    {
        // An error code of -1 is treated as success; any other code shows the error popup and logs
        // the code with its description.
        if (_errorCode == -1)
        {
            string[] split = _productId.Split('.');            
            // Rewards are granted locally from the cached pack before the window closes.
            MelmeVio.User.User.Instance.GetInventory.TransferRewards(cachedShopPack);            
            // The cost string is parsed here after Init has already replaced comma-style decimal
            // separators with '.', e.g. "4,99" becomes 4.99.
            Statistics.SendEventAdjust(Statistics.AdjustEventType.Purchase, new Statistics.AdjustPrice() { amount = double.Parse(cachedShopPack.iapPrice.cost), currency = cachedShopPack.iapPrice.displayCurrency}) ;
            LocalSettings.ShowStarterPackIcon = false;
            UIManager.Instance.connectionWidget.Show(false);
            TutorialManager.canActivateTutorial = false;
            // The window is closed before the box window opens. The box window uses gachaBoxId,
            // which was set by Init or Init1 from the pack's first gacha id.
            WindowManager.Instance.CloseWindow(true);
            MainMenuTopContainer.DoUpdateInterface();
            WindowManager.Instance.OpenWindow("openBoxMenu", false, new OpenBoxWndContext(gachaBoxId, OpenBoxWndContext.Origin.SHOP_BOUGHT_BOX));
        }
        else
        {
            // Dismissing the popup fires onCloseWindow, and the connection widget is hidden right
            // after.
            WindowManager.Instance.ShowContinuePopup("Error encountered while processing shop buy.", delegate
            {
                onCloseWindow.Invoke();
            });
            Statistics.SendIapError(_productId, _errorCode + ":" + _errorDesc);
            UIManager.Instance.connectionWidget.Show(false);
        }
    }

    /// <summary>
    /// Fills the layout for packs without an Energy reward. The steps are: box prefab, currency
    /// rewards, total card count, the first hero card that can be found, rarity rows sorted from
    /// highest rarity down, the two prices, and the offer text.
    /// </summary>
    private void Init()
    {
        this.packName.SetText(cachedShopPack.name);

        // Box Visual

        gachaBoxId = cachedShopPack.FirstGachaId;
        // The gacha id, its definition rows and its product asset all come from the static tables;
        // gachaBox may be null, in which case the card count is left unset.
        gachaBox = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(gachaBoxId);
        List<GachaBoxDefinition> definitions = StaticDataManager.Instance.GetGachaBoxDefinitionTableData.GetDefinitionsForGacha(gachaBoxId);

        ProductAsset productAsset = StaticDataManager.Instance.GetGachaBoxTableData.GetProductAssetForGacha(gachaBoxId);

        // The box visual appears only when the product asset has a UI prefab and that prefab
        // resolves to a non-null object.
        if(productAsset != null && productAsset.uiPrefabRes != null){
            GameObject boxVisual = productAsset.uiPrefabRes.Acquire();
            if (boxVisual != null)
            {
                GameObject visual = GameObject.Instantiate(boxVisual, this.boxVisualHolder.transform);
            }
        }

        // The currency list is cleared before it is filled, so only the current pack's currency
        // rows appear in it.
        this.currencyList.Clear();

        if (definitions != null)
        {
            var currencies = definitions.FindAll((x) =>
            {
                return x.refType == (int)GachaBoxDefinition.RefType.CURRENCY;
            });

            foreach(GachaBoxDefinition curr in currencies)
            {
                this.currencyList.AddItem(new RewardCurrencyItemData() { currencyDefinition = curr }, true);
            }
            
        }

        if(gachaBox != null)
        {
            noOfCards.SetText(gachaBox.totalCards.ToString() + " CARDS");
        }


        // Card-type rows are copied into a separate list, so sorting it for the rarity list does
        // not reorder the definitions list.
        List<GachaBoxDefinition> rarities = new List<GachaBoxDefinition>();
        var cardDefinitions = definitions.FindAll((x) =>
        {
            return x.refType == (int)GachaBoxDefinition.RefType.CARD;
        });

        foreach (var def in cardDefinitions)
        {
            rarities.Add(def);
        }

        // The featured card is the first HERO row, in table order, whose card can be found. Rows
        // with a missing card are skipped, and the loop stops after placing one card.
        foreach(GachaBoxDefinition gachaDef in rarities)
        {
            if (gachaDef.rarity == (int)Rarity.HERO)
            {
                CardAsset cardAsset = CardManager.Instance.FindAvailableCard(gachaDef.refId);
                if (cardAsset != null)
                {
                    this.cardInstance = new UICardInstance();
                    cardInstance.InitCardAsset(cardAsset);

                    CardFullItemData data = new CardFullItemData(cardInstance, EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY);
                    if (data != null)
                    {
                        rewardItemObj = Instantiate(this.cardItemPrefab, this.cardHolder.transform).GetComponent<Gfx2DRect>();
                        rewardItemObj.gameObject.SetActive(true);
                        rewardItemObj.transform.SetParent(this.cardHolder.transform);
                        // The card prefab is sized to the holder before its layout refresh, so the
                        // card fills cardHolder.
                        rewardItemObj.GetComponent<Gfx2DRect>().size = this.cardHolder.size;
                        rewardItemObj.RefreshLayout();
                        CardFullWithUIDetailsItem itemRectCardFullWithUIDetails = rewardItemObj.GetComponent<CardFullWithUIDetailsItem>();
                        if (itemRectCardFullWithUIDetails != null)
                        {
                            itemRectCardFullWithUIDetails.SetItem(data);
                        }
                    }
                    break;
                }
            }
        }

        // Sorts rarities in descending order, e.g. rarities 1, 3, 2 become 3, 2, 1. The hero
        // search above runs before this sort.
        rarities.Sort((GachaBoxDefinition x, GachaBoxDefinition y) => y.rarity - x.rarity);
        foreach (GachaBoxDefinition gachaDef in rarities)
        {
            this.rarityList.AddItem(new StarterPackRarityItemData() { def = gachaDef }, true);
        }

        // Both prices are shown only when the store returned a currency and a cost; otherwise both
        // labels are blanked.
        if (!string.IsNullOrEmpty(cachedShopPack.iapPrice.displayCurrency) && !string.IsNullOrEmpty(cachedShopPack.iapPrice.cost))
        {
            // The current price is shown as the store returned it, before its decimal separator is
            // normalized.
            price.SetText(cachedShopPack.iapPrice.displayCurrency + cachedShopPack.iapPrice.cost);
            cachedShopPack.iapPrice.cost = cachedShopPack.iapPrice.cost.Replace('٫', '.');
            cachedShopPack.iapPrice.cost = cachedShopPack.iapPrice.cost.Replace(',', '.');
            // The pre-discount price is the cost times the pack's multiplier, with two decimals,
            // e.g. cost 4.99 × multiplier 2 gives 9.98. The normalized cost is written back onto
            // the pack, where the purchase callback later parses it.
            initialPrice.SetText(cachedShopPack.iapPrice.displayCurrency +  (float.Parse(cachedShopPack.iapPrice.cost) * cachedShopPack.multiplier).ToString("0.00"));
        }
        else
        {
            price.SetText(string.Empty);
            initialPrice.SetText(string.Empty);
        }

        offerDetails.SetText(cachedShopPack.firstRowDescription);

        ServerReward reward = cachedShopPack.rewards.Find(x => x.type == ServerRewardType.Energy);

        if(reward != null){
            energyText.SetText(string.Format(energyText.text, reward.count / 1440));
        }
        
        Rect2D.RefreshLayout();
    }

/// <summary>
/// Fills the layout for packs with an Energy reward. It follows the same steps as Init but writes
/// to the fields suffixed with 1, and it adds the energy text.
/// </summary>
private void Init1()
    {
        // The timer field is redirected to this layout's label, so UpdateAvailableDeltaTime writes
        // the countdown into the visible holder.
        this.timer = this.timer1;
        this.packName1.SetText(cachedShopPack.name);

        // Box Visual

        gachaBoxId = cachedShopPack.FirstGachaId;
        gachaBox = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(gachaBoxId);
        List<GachaBoxDefinition> definitions = StaticDataManager.Instance.GetGachaBoxDefinitionTableData.GetDefinitionsForGacha(gachaBoxId);

        ProductAsset productAsset = StaticDataManager.Instance.GetGachaBoxTableData.GetProductAssetForGacha(gachaBoxId);

        if(productAsset != null && productAsset.uiPrefabRes != null){
            GameObject boxVisual = productAsset.uiPrefabRes.Acquire();
            if (boxVisual != null)
            {
                GameObject visual = GameObject.Instantiate(boxVisual, this.boxVisualHolder1.transform);
            }
        }

        this.currencyList1.Clear();

        if (definitions != null)
        {
            var currencies = definitions.FindAll((x) =>
            {
                return x.refType == (int)GachaBoxDefinition.RefType.CURRENCY;
            });

            foreach(GachaBoxDefinition curr in currencies)
            {
                this.currencyList1.AddItem(new RewardCurrencyItemData() { currencyDefinition = curr }, true);
            }
            
        }

        if(gachaBox != null)
        {
            noOfCards1.SetText(gachaBox.totalCards.ToString() + " CARDS");
        }


        List<GachaBoxDefinition> rarities = new List<GachaBoxDefinition>();
        var cardDefinitions = definitions.FindAll((x) =>
        {
            return x.refType == (int)GachaBoxDefinition.RefType.CARD;
        });

        foreach (var def in cardDefinitions)
        {
            rarities.Add(def);
        }

        foreach(GachaBoxDefinition gachaDef in rarities)
        {
            if (gachaDef.rarity == (int)Rarity.HERO)
            {
                CardAsset cardAsset = CardManager.Instance.FindAvailableCard(gachaDef.refId);
                if (cardAsset != null)
                {
                    this.cardInstance = new UICardInstance();
                    cardInstance.InitCardAsset(cardAsset);

                    CardFullItemData data = new CardFullItemData(cardInstance, EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY);
                    if (data != null)
                    {
                        rewardItemObj = Instantiate(this.cardItemPrefab, this.cardHolder1.transform).GetComponent<Gfx2DRect>();
                        rewardItemObj.gameObject.SetActive(true);
                        rewardItemObj.transform.SetParent(this.cardHolder1.transform);
                        rewardItemObj.GetComponent<Gfx2DRect>().size = this.cardHolder1.size;
                        rewardItemObj.RefreshLayout();
                        CardFullWithUIDetailsItem itemRectCardFullWithUIDetails = rewardItemObj.GetComponent<CardFullWithUIDetailsItem>();
                        if (itemRectCardFullWithUIDetails != null)
                        {
                            itemRectCardFullWithUIDetails.SetItem(data);
                        }
                    }
                    break;
                }
            }
        }

        rarities.Sort((GachaBoxDefinition x, GachaBoxDefinition y) => y.rarity - x.rarity);
        foreach (GachaBoxDefinition gachaDef in rarities)
        {
            this.rarityList1.AddItem(new StarterPackRarityItemData() { def = gachaDef }, true);
        }

        if (!string.IsNullOrEmpty(cachedShopPack.iapPrice.displayCurrency) && !string.IsNullOrEmpty(cachedShopPack.iapPrice.cost))
        {
            price1.SetText(cachedShopPack.iapPrice.displayCurrency + cachedShopPack.iapPrice.cost);
            cachedShopPack.iapPrice.cost = cachedShopPack.iapPrice.cost.Replace('٫', '.');
            cachedShopPack.iapPrice.cost = cachedShopPack.iapPrice.cost.Replace(',', '.');
            initialPrice1.SetText(cachedShopPack.iapPrice.displayCurrency + (float.Parse(cachedShopPack.iapPrice.cost) * cachedShopPack.multiplier).ToString("0.00"));
        }
        else
        {
            price1.SetText(string.Empty);
            initialPrice1.SetText(string.Empty);
        }

        offerDetails1.SetText(cachedShopPack.firstRowDescription);

        ServerReward reward = cachedShopPack.rewards.Find(x => x.type == ServerRewardType.Energy);
        
        if(reward != null){
            // The label's current text is used as the format string. Its placeholder receives
            // count / 1440 as an integer, e.g. a count of 2880 gives 2 and 3000 also gives 2.
            energyText.SetText(string.Format(energyText.text, reward.count / 1440));
        }

        Rect2D.RefreshLayout();
    }

    

    private void SetCurrencyReward(GachaBoxDefinition def)
    {
        if(def != null)
        {
            ServerReward srw = new ServerReward();
            srw.type = ServerRewardType.Currency;
            srw.referenceId = def.refId;
            srw.count = def.refCount;
        }
    }

    /// <summary>
    /// Does nothing until a pack is cached. While the pack still has time left, it writes the
    /// remaining time; otherwise it hides the starter-pack icon, closes the window and clears the
    /// label.
    /// </summary>
    public void UpdateAvailableDeltaTime()
    {
        if (cachedShopPack == null)
        {
            return;
        }

        float availableSeconds = 0f;
        if (cachedShopPack.GetAvailableSeconds(out availableSeconds))
        {
            TimeSpan ts = TimeSpan.FromSeconds(availableSeconds);
            // Days are folded into the hours, e.g. 1 day, 2 h, 3 m, 4 s is shown as "26h03m04s".
            string availableDuration = $"{ts.Hours + (ts.Days * 24):00}h{ts.Minutes:00}m{ts.Seconds:00}s";

            this.timer.SetText(availableDuration);
        }
        else
        {
            LocalSettings.ShowStarterPackIcon = false;
            onCloseWindow.Invoke();
            MainMenuTopContainer.DoUpdateInterface();
            this.timer.SetText(string.Empty);
        }
    }

    /// <summary>
    /// The countdown is refreshed every frame.
    /// </summary>
    public override void Update()
    {
        UpdateAvailableDeltaTime();
    }

    
}

public class RewardCurrencyItemData : Gfx2DListItemData
{
    public GachaBoxDefinition currencyDefinition;
}

public class RewardCurrencyItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite icon;
    public Gfx2DMesh_Text amountText;
    public UICost uiCost;

    /// <summary>
    /// Builds a Currency ServerReward from the definition's refId and refCount and passes it to
    /// uiCost through a cast to Reward. Nothing is shown when uiCost or the definition is null.
    /// </summary>
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        RewardCurrencyItemData data = itemData as RewardCurrencyItemData;
        GachaBoxDefinition def = data.currencyDefinition;

        if(uiCost != null && def != null)
        {
            ServerReward rw = new ServerReward();
            rw.type = ServerRewardType.Currency;
            rw.referenceId = def.refId;
            rw.count = def.refCount;
            uiCost.Init((Reward)rw);
        }
    }
}

public class StarterPackCurrencyReward : Gfx2DComponent
{
    public Gfx2DMesh_Sprite icon;
    public Gfx2DMesh_Text amountText;

    public void Init(Reward _costAsReward)
    {
    }
}

public class StarterPackRarityItemData : Gfx2DListItemData
{
    public GachaBoxDefinition def;
}

public class StarterPackRarityItem : Gfx2DListItem
{
    public Gfx2DMesh_Text rarityText;
    public Gfx2DMesh_Sprite rarityIcon;

    /// <summary>
    /// Serializable so that iconsForRarity can be filled in the inspector.
    /// </summary>
    [Serializable]
    public class RarityIconPair
    {
        public Rarity rarity;
        public Sprite icon;
    }

    public List<RarityIconPair> iconsForRarity;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        StarterPackRarityItemData data = itemData as StarterPackRarityItemData;
        // The first pair whose rarity, as an int, equals the definition's rarity is used. When no
        // pair matches, the item is left unchanged.
        RarityIconPair rarityPair = iconsForRarity.Find(x => (int)x.rarity == data.def.rarity);

        if(rarityPair != null)
        {
            // The text is the row's refCount followed by the rarity enum name, e.g. "3 " followed
            // by that name.
            rarityText.SetText(data.def.refCount.ToString() +" "+ rarityPair.rarity.ToString());
            rarityIcon.SetSprite(rarityPair.icon);
        }
        
    }
}
