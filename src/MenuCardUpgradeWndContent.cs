/*
 * Runs the card upgrade window: it shows the current card and its next-level card side by side,
 * prices the upgrade from the static cost table, and sends the upgrade request. OnOpen must set
 * _context before any cost or card property is read. A button press either opens the shop prompt
 * or sends a RequestCardUpgrade. The request callback passes through CardMetaManager and an
 * inventory refresh to UpgradeOperationFinished, which plays a timed animation.
 * OnUpgradeEffectComplete then closes this window and opens either a new upgrade window for the
 * next card or that card's details window.
 */
using MelmeVio.Data;
using MelmeVio.User;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The opener fills this in. card is the card to upgrade, and onUpgradeComplete is invoked with the
/// next card when the window closes after a success. afterUpgrade is set by the previous upgrade
/// window's follow-up step and turns on singleCardAnim.
/// </summary>
public class MenuCardUpgradeWndContext : Gfx2DWindowContext
{
    public UICardInstance card;
    public UnityEventWithCardAsset onUpgradeComplete;
    public bool afterUpgrade;
}

public class MenuCardUpgradeWndContent : MenuWindowContent
{
    [Header("Menu Card Upgrade Specific")]
    public GameObject cardPrefab;
    public Gfx2DRect cardHolder;
    public Gfx2DRect upgradedCardHolder;
    public List<MelmeVio.UI.UICost> upgradeCostUI;
    public UpgradeButtonAnimHandler upgradeBtnAnimHandler;
    public Gfx2DAnimate_AlphaInChildren btnGreen;
    public string noGoldLocalizedText;
    public string noCopiesLocalizedText;
    public GameObject coinsObject;
    public Gfx2DMesh_Text coinsText;

    /// <summary>
    /// This is the card inside cardWithDetails; HighlightUpgradeCardParts reads its current view.
    /// </summary>
    CardFullItem cardPrefabInstance;
    CardFullWithUIDetailsItem cardWithDetails;

    /// <summary>
    /// These form the next-level preview, built only when GetUpgradeCard returns a card.
    /// </summary>
    CardFullWithUIDetailsItem upgradedCardWithDetails;
    CardFullItem upgradedCardPrefabInstance;

    public Gfx2DMesh_Text normalCardLevelTxt;
    public Gfx2DMesh_Text upgradedCardLevelTxt;
    public GameObject cardsUpgradeFullAnim;
    public GameObject singleCardAnim;

    /// <summary>
    /// Set once the upgrade and the inventory refresh have finished. CloseWindow then passes the
    /// next card to onUpgradeComplete.
    /// </summary>
    bool upgradeSuccess = false;
    MenuCardUpgradeWndContext _context;

    /// <summary>
    /// Set when the upgrade button is pressed during the upgrade tutorial step. After that, closing
    /// opens the saga battles menu instead.
    /// </summary>
    bool wasTutorialUpgradeSequenceOnScreen;

    private MelmeVio.Data.CardUpgradeDefaultCost upgradeCost;
    /// <summary>
    /// The cost is looked up by the context card's asset on first read and kept in upgradeCost. It
    /// asserts when the table has no row for that level and rarity.
    /// </summary>
    MelmeVio.Data.CardUpgradeDefaultCost UpgradeCost
    {
        get
        {
            if (upgradeCost == null)
            {
                CardAsset asset = _context.card.asset;

                upgradeCost = StaticDataManager.Instance.GetCardsUpgradeDefaultCostTableData.GetCostForCardUpgrade(asset);

                Util.Assert(upgradeCost != null, "No Upgrade Cost for card level " + asset.level + " rarity " + ((int)asset.rarity));
            }

            return upgradeCost;
        }
    }

    Reward currencyCost;
    /// <summary>
    /// Built once from the cost row: referenceType becomes the reward type, and referenceId and
    /// referenceAmount become its id and count. The result is then cast to Reward.
    /// </summary>
    Reward CurrencyUpgradeCost
    {
        get
        {
            if (currencyCost == null)
            {
                CardAsset asset = _context.card.asset;

                Util.Assert(UpgradeCost != null, "Card " + asset.displayName + " can be upgraded but we don't have upgrade cost for this level/rarity combination");

                ServerReward reward = new ServerReward();
                reward.type = (ServerRewardType)UpgradeCost.referenceType;
                reward.referenceId = UpgradeCost.referenceId;
                reward.count = UpgradeCost.referenceAmount;

                currencyCost = (Reward)reward;
            }

            return currencyCost;
        }
    }

    /// <summary>
    /// Not cached: each read looks up the next upgrade id in the cards table and resolves it
    /// through CardManager. When the id is INVALID_ID it asserts and returns null.
    /// </summary>
    CardAsset GetUpgradeCard
    {
        get
        {
            CardAsset asset = _context.card.asset;
            int nextUpgradeId = StaticDataManager.Instance.GetCardsTableData.GetNextUpgradeForCard(asset);

            if (nextUpgradeId != MultiAssetRoot.INVALID_ID)
            {
                return CardManager.Instance.FindAvailableCard(nextUpgradeId);
            }
            else
            {
                Util.Assert(false, "No next Upgrade for card" + asset.name);
            }

            return null;
        }
    }

    bool HasCardsForUpgrade
    {
        get
        {
            CardAsset asset = _context.card.asset;
            // For example, 5 copies usable for upgrade against a cardAmount of 5 passes, while 4
            // does not.
            return User.Instance.GetInventory.GetCardCntForUpgrade(asset) >= UpgradeCost.cardAmount;
        }
    }

    bool HasCurrencyForUpgrade
    {
        get
        {
            return User.Instance.GetInventory.HasItemsInInventory(CurrencyUpgradeCost);
        }
    }

    bool CanDoUpgrade
    {
        get
        {
            // The && short-circuits, so currency is checked only when there are enough copies.
            bool retVal = HasCardsForUpgrade && HasCurrencyForUpgrade;
            return retVal;
        }
    }

	bool MaxLevelReached
	{
		get
		{
			// The context is read through GetContext rather than the _context field, and the
			// card's level is compared with the table's maximum for that card.
			var asset = GetContext<MenuCardUpgradeWndContext>().card.asset;
			var result = asset.level == StaticDataManager.Instance.GetCardsTableData.GetMaxLevelForCard(asset);
			return result;
		}
	}

	public override void OnOpen()
    {
        base.OnOpen();
        // Reset on every open, so a tutorial flag from an earlier use of this window does not
        // carry over.
        wasTutorialUpgradeSequenceOnScreen = false;

        Util.Assert(GetContext<MenuCardUpgradeWndContext>() != null, "Card Upgrade menu not properly configured. Missing context!");
        
        // This must be set before anything below, because SetupBaseCardUI and the cost properties
        // read _context.
        _context = GetContext<MenuCardUpgradeWndContext>();

        SetupBaseCardUI(_context.card);

        Rect2D.RefreshLayout();
        // Without a next card, neither the preview nor the cost display is set up.
        if (GetUpgradeCard != null)
        {
            SetupUpgradeCardUI(GetUpgradeCard);
        }

        if (GetUpgradeCard != null)
        {
            upgradeCostUI.ForEach(o => o.Init(CurrencyUpgradeCost));
        }

        upgradeBtnAnimHandler.gameObject.SetActive(true);
        btnGreen.UpdateAlpha();
		// At max level the coin counter is hidden and the max-level event fires. The checks below
		// still run.
		if(MaxLevelReached)
		{
			coinsObject.SetActive(false);
			upgradeBtnAnimHandler.upgradeMaxLevelReached.Invoke();
		}
		else
		{
			coinsObject.SetActive(true);
			coinsText.SetText(User.Instance.GetInventory.currency_inventory.CurrencyCoinsAmount.ToString());
		}
		
		// At most one of these events fires. Missing copies is reported ahead of missing currency.
		if (CanDoUpgrade)
        {
            upgradeBtnAnimHandler.upgradePossible.Invoke();
        }
        else
        if (!HasCardsForUpgrade)
        {
            upgradeBtnAnimHandler.upgradeNoCards.Invoke();
        }
        else
        if (!HasCurrencyForUpgrade)
        {
            upgradeBtnAnimHandler.upgradeNoCurrency.Invoke();
        }

        upgradeSuccess = false;
        // singleCardAnim shows only when this window was opened straight after a previous upgrade.
        if (_context.afterUpgrade)
        {
            singleCardAnim.SetActive(true);
        }
        else
        {
            singleCardAnim.SetActive(false);
        }
    }

    public override void OnOpenComplete()
    {
        base.OnOpenComplete();
    }

    private void SetupBaseCardUI(UICardInstance card)
    {
        cardWithDetails = GameObject.Instantiate(cardPrefab).GetComponent<CardFullWithUIDetailsItem>();
        cardWithDetails.gameObject.SetActive(true);
        cardWithDetails.Rect2D.SetParent(cardHolder);
        cardWithDetails.transform.localPosition = new Vector3(0, 0, cardWithDetails.transform.position.z);
        cardWithDetails.transform.localScale = new Vector3(1, 1, 1);
        cardWithDetails.Rect2D.UpdateFromTransform();
        cardWithDetails.Rect2D.RefreshLayout();

        CardFullItemData cardFullItemData = new CardFullItemData(card, EntityListItemData.OwnerType.DETAILS_WITH_INFO);

        cardWithDetails.SetItem(cardFullItemData);
        cardPrefabInstance = cardWithDetails.GetInstatiatedCardInfo;

        // Level labels are one-based, so an asset level of 0 shows as "Level 1".
        normalCardLevelTxt.SetText("Level " + (card.asset.level + 1).ToString());

        // Rarity is read from cardWithDetails' data, while the masks that get bumped are those
        // under the inner card's topSide.
        if ((cardWithDetails.data as CardFullItemData).cardAsset.rarity == Rarity.LEGENDARY)
        {
            Gfx2DRect[] componentsInChildren1 = cardPrefabInstance.topSide.GetComponentsInChildren<Gfx2DRect>();
            for (int index = 0; index < componentsInChildren1.Length; ++index)
            {
                if (componentsInChildren1[index].isMask)
                    ++componentsInChildren1[index].maskId;
            }
        }
    }

    private void SetupUpgradeCardUI(CardAsset card)
    {
        upgradedCardWithDetails = GameObject.Instantiate(cardPrefab).GetComponent<CardFullWithUIDetailsItem>();
        upgradedCardWithDetails.gameObject.SetActive(true);
        upgradedCardWithDetails.Rect2D.SetParent(upgradedCardHolder);
        upgradedCardWithDetails.transform.localPosition = new Vector3(0, 0, upgradedCardWithDetails.transform.position.z);
        upgradedCardWithDetails.transform.localScale = new Vector3(1, 1, 1);
        upgradedCardWithDetails.Rect2D.UpdateFromTransform();
        upgradedCardWithDetails.Rect2D.RefreshLayout();

        CardFullItemData cardFullItemData = new CardFullItemData(card, EntityListItemData.OwnerType.DETAILS_WITH_INFO);

        upgradedCardWithDetails.SetItem(cardFullItemData);
        upgradedCardPrefabInstance = upgradedCardWithDetails.GetInstatiatedCardInfo;

        upgradedCardLevelTxt.SetText("Level " + (card.level + 1).ToString());

        if ((upgradedCardWithDetails.data as CardFullItemData).cardAsset.rarity == Rarity.LEGENDARY)
        {
            Gfx2DRect[] componentsInChildren1 = upgradedCardPrefabInstance.topSide.GetComponentsInChildren<Gfx2DRect>();
            for (int index = 0; index < componentsInChildren1.Length; ++index)
            {
                if (componentsInChildren1[index].isMask)
                    ++componentsInChildren1[index].maskId;
            }
        }

        // This needs cardPrefabInstance from SetupBaseCardUI, so the base card has to be built
        // first, as OnOpen does.
        HighlightUpgradeCardParts(_context.card.asset, card);
    }

    /// <summary>
    /// Compares the two assets and calls Apply on the CardStatUpgradedView of each changed part of
    /// the upgraded card's current view: mana cost, description, and for allies the fear and moral
    /// maxima. A part without that component is skipped.
    /// </summary>
    public void HighlightUpgradeCardParts(CardAsset baseCardAsset, CardAsset upgradedCardAsset)
    {
        var baseCardView = cardPrefabInstance.cardViewSelector.currentView.Rect2D.GetComponent<CardViewDetail>();
        var upgradedCardView = upgradedCardPrefabInstance.cardViewSelector.currentView.Rect2D.GetComponent<CardViewDetail>();

        if (baseCardAsset.cost != upgradedCardAsset.cost)
        {
            var upgradeComponent = upgradedCardView.manaCost.GetComponent<MelmeVio.UI.CardStatUpgradedView>();
            if (upgradeComponent != null)
            {
                upgradeComponent.Apply();
            }
        }

        if (baseCardAsset.GetDescription() != upgradedCardAsset.GetDescription())
        {
            var upgradeComponent = upgradedCardView.cardDescription.GetComponent<MelmeVio.UI.CardStatUpgradedView>();
            if (upgradeComponent != null)
            {
                upgradeComponent.Apply();
            }
        }

        // Only the base card's type is checked, and both assets are then cast to CardAllyAsset.
        if (baseCardAsset.cardType == CardType.ALLY)
        {
            CardAllyAsset baseAllyAsset = baseCardAsset as CardAllyAsset;
            CardAllyAsset upgradedAllyAsset = upgradedCardAsset as CardAllyAsset;
            
            if (baseAllyAsset.fearMax != upgradedAllyAsset.fearMax)
            {
                var upgradeComponent = upgradedCardView.allyFearCost.GetComponent<MelmeVio.UI.CardStatUpgradedView>();
                if (upgradeComponent != null)
                {
                    upgradeComponent.Apply();
                }
            }

            if (baseAllyAsset.moralMax != upgradedAllyAsset.moralMax)
            {
                var upgradeComponent = upgradedCardView.allyMoralCost.GetComponent<MelmeVio.UI.CardStatUpgradedView>();
                if (upgradeComponent != null)
                {
                    upgradeComponent.Apply();
                }
            }
        }
    }

    public void OnUpgradeBtnPressed()
    {
        // Missing currency is reported before missing copies, each through the shop prompt with
        // its own text. The request is sent only when both checks pass.
        if (!HasCurrencyForUpgrade)
        {
            WindowManager.Instance.OpenWindow("goToShopMenu",
                false, new MenuGoToShopContext(noGoldLocalizedText));
            return;
        }
        else if (!HasCardsForUpgrade)
        {
            WindowManager.Instance.OpenWindow("goToShopMenu",
                false, new MenuGoToShopContext(noCopiesLocalizedText));
            return;
        }

        upgradeBtnAnimHandler.onUpgradeBtnClicked.Invoke();
        // The tutorial step is validated before the request is sent, and the flag set here
        // redirects closing to the saga battles menu.
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_BTN)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_BTN);
            TutorialManager.Instance.OnTutorialSequenceValidated();
            wasTutorialUpgradeSequenceOnScreen = true;
        }

        RequestCardUpgrade req = new RequestCardUpgrade(RequestManagerPlayer.Instance);
        CardAsset upgradeCardAsset = _context.card.asset;
        // The request carries the current, pre-upgrade asset. The new card is resolved afterwards
        // through GetUpgradeCard.
        req.Init(RequestBase.MethodEnum.put, upgradeCardAsset);
        req.SetCallbacks(OnUpgradeRequestFinished);

        RequestManagerPlayer.Instance.MakeRequest(req);
    }

    private void OnUpgradeRequestFinished(RequestBase req)
    {
        // Marks the next card as seen and lets CardMetaManager apply the upgrade. The inventory is
        // refreshed only in CardMetaManager's completion callback, and that refresh then calls
        // UpgradeOperationFinished.
        NewObjectManager.Instance.SetItemSeen(NewObjectManager.Object_Type.CARD, GetUpgradeCard.id);
        
        CardMetaManager.Instance.OnUpgradeCard(_context.card.asset, GetUpgradeCard, () =>
        {
            User.Instance.MakeRequestRefreshUserInvetory(UpgradeOperationFinished);
        });
    }

    private void UpgradeOperationFinished()
    {
        if (coinsText != null)
        {
            coinsText.SetText(User.Instance.GetInventory.currency_inventory.CurrencyCoinsAmount.ToString());
        }

        upgradeSuccess = true;

        // Falls back to the current asset when no next card is found.
        CardAsset upCardAsset = GetUpgradeCard;
        if (upCardAsset == null)
        {
            upCardAsset = _context.card.asset;
        }

        // The base card view is refilled with the upgraded asset before the full animation starts.
        cardWithDetails.SetupInventoryUIDetails(upCardAsset, true);

        cardsUpgradeFullAnim.SetActive(true);
        StartCoroutine(UpgradeAnimPlaying());
    }

    IEnumerator UpgradeAnimPlaying()
    {
        // Waits a fixed 2.33 seconds, then hides the full upgrade animation and moves on.
        yield return new WaitForSeconds(2.33f);
        cardsUpgradeFullAnim.SetActive(false);
        OnUpgradeEffectComplete();
    }

    void OnUpgradeEffectComplete()
    {
        // After a tutorial upgrade, the saga battles menu opens and both follow-up windows are
        // skipped.
        if (wasTutorialUpgradeSequenceOnScreen)
        {
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
            return;
        }

        bool cardUpgradeReady = true;
        // If the new card can be upgraded again, a new upgrade window opens for it with the same
        // onUpgradeComplete and afterUpgrade set. Otherwise its details window opens, showing
        // inventory details only when at least one copy is held.
        cardUpgradeReady = User.Instance.GetInventory.HasUpgradeDetailsForCard(GetUpgradeCard);
        if (cardUpgradeReady)
        {
            var par = new MenuCardUpgradeWndContext();
            par.card = new UICardInstance()
            {
                asset = GetUpgradeCard
            };
            par.onUpgradeComplete = this._context.onUpgradeComplete;
            par.afterUpgrade = true;

            // CloseWindow runs first, so onUpgradeComplete fires with the new card before the
            // follow-up window opens.
            CloseWindow();
			WindowManager.Instance.OpenWindow("cardUpgradeMenu", false, par);
		}
        else
        {
            var par = new MenuCardDetailsWndContext();
            par.card = new UICardInstance()
            {
                asset = GetUpgradeCard
            };
            par.showInventoryDetails = false;

            if (User.Instance.GetInventory.GetCardCnt(par.card.asset) > 0)
            {
                par.showInventoryDetails = true;
            }

            CloseWindow();
            WindowManager.Instance.OpenWindow("cardDetailsMenu", false, par);
        }
    }

    public void CloseWindow()
    {
        // After a tutorial upgrade this opens the saga battles menu instead of closing. During the
        // upgrade-button tutorial step it does nothing.
        if (wasTutorialUpgradeSequenceOnScreen)
        {
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
            return;
        }

        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_BTN)
        {
            return;
        }

        if (upgradeSuccess)
        {
            if (_context.onUpgradeComplete != null)
            {
                // The event is invoked only after a success. In MenuCardDetailsWndContent, the
                // listener then sets that window's upgraded flag.
                _context.onUpgradeComplete.Invoke(GetUpgradeCard);
            }
        }

        WindowManager.Instance.CloseWindow(true);
    }

    public void OnUpgradeBtnVisibleAnimFinished()
    {
        // Starts the tutorial stage only when the tutorial is already at the upgrade-button step.
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_BTN)
        {
            TutorialManager.Instance.StartFirstStage(TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_BTN);
        }
    }
}
