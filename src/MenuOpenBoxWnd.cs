/*
 * Presents the contents of a reward box: a window asks the server to open the box, credits the
 * returned rewards to the inventory and then reveals them one tap at a time, building a summary
 * strip as it goes. OpenBoxWndContext carries the box id, origin and close callback into
 * OpenBoxWndContent, which sends the server request in OnOpen and keeps all reveal state in its
 * private fields. Taps are dropped until OnOpenSuccess has stored the sorted rewards; the first
 * accepted tap runs the OpenBox coroutine, and later taps pop rewards from the end of rewardsList.
 * Each reward is shown by an OpenBoxRewardTemplateItem whose OpenBoxRewardAnimTriggers choose
 * animations by rarity, and a tap after the list is empty closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelmeVio.Data;
using MelmeVio.User;
using MelmeVio.Time;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Row data for one reward in either the reveal list or the summary list; ownerType decides which
/// of the two layouts SetItem produces.
/// </summary>
public class OpenBoxRewardTemplateItemData : Gfx2DListItemData
{
    public Reward reward;
    public int itemCount;
    public EntityListItemData.OwnerType ownerType;

    public OpenBoxRewardTemplateItemData(Reward _reward, EntityListItemData.OwnerType _ownerType)
    {
        reward = _reward;
        // The copy count is copied once from the reward; UpdateNoOfCardsInBox subtracts this value
        // from the remaining-cards counter.
        itemCount = _reward.count;
        ownerType = _ownerType;
    }
}

/// <summary>
/// Visual for one reward: a full card or a product prefab placed in cardHolder, an "x{n}" copies
/// label and a rarity-coloured selection frame. RevealCardAnimFinished and HideCardAnimFinished are
/// the public entry points that finish the reveal and hide steps.
/// </summary>
public class OpenBoxRewardTemplateItem : Gfx2DListItem
{
    public Gfx2DRect cardHolder;
    public GameObject cardItemPrefab;
    public OpenBoxRewardAnimTriggers cardAnimTriggers;
    public Gfx2DMesh_Text cardNoOfCopies;
    public Gfx2DRect cardSelectionHolder;

    public CardInfoAsset cardInfoAsset;
    public CardGameAsset cardGameAsset;

    /// <summary>
    /// Set only for card rewards whose current-level card was found; OpenCardDetailsForCard checks
    /// it for null before opening the details window.
    /// </summary>
    [NonSerialized]
    public UICardInstance cardInstance;

    private CardViewColorSelection selectionHighlight;
    private CardAsset cardAsset;
    private Gfx2DRect rewardItemObj;

    /// <summary>
    /// Card rewards get a card view plus highlight, product rewards get the product's UI prefab,
    /// and any other reward only gets the copies label.
    /// </summary>
    public override void SetItem(Gfx2DListItemData data)
    {
        base.SetItem(data);

        OpenBoxRewardTemplateItemData rewardData = data as OpenBoxRewardTemplateItemData;
        int noCopies = (data as OpenBoxRewardTemplateItemData).itemCount;
        cardNoOfCopies.SetText(string.Format("x{0}", noCopies));

        if (rewardData.reward.obj is CardAsset)
        {
            CardAsset card = rewardData.reward.obj as CardAsset;

            //update card level
            int curentLevelCardId = StaticDataManager.Instance.GetCardsTableData.GetCurentLevelCardIdForCard(card);
            if (curentLevelCardId != MultiAssetRoot.INVALID_ID)
                cardAsset = CardManager.Instance.FindAvailableCard(curentLevelCardId);

            if (cardAsset != null)
            {
                cardInstance = new UICardInstance();
                cardInstance.InitCardAsset(cardAsset);
                var cardItemData = new CardFullItemData(cardInstance, rewardData.ownerType);

                if (cardItemData != null)
                {
                    // The card prefab is parented under cardHolder and sized to it before the
                    // layout refresh, so the card fills the slot whatever the prefab's own size.
                    rewardItemObj = Instantiate(cardItemPrefab).GetComponent<Gfx2DRect>();
                    rewardItemObj.gameObject.SetActive(true);
                    rewardItemObj.transform.SetParent(cardHolder.transform);
                    rewardItemObj.GetComponent<Gfx2DRect>().size = cardHolder.size;
                    rewardItemObj.RefreshLayout();

                    CardFullWithUIDetailsItem item = rewardItemObj.GetComponent<CardFullWithUIDetailsItem>();
                    if (item != null)
                    {
                        item.SetItem(cardItemData);
                    }
                }
            }

            // The highlight prefab always comes from the ALLY / HAND view config, whatever the
            // card's type; only its colour varies, chosen from the card's rarity.
            CardViewConfig viewConfig = CardViewManager.Instance.GetCardViewConfig(CardType.ALLY, EntityListItemData.OwnerType.HAND, false, false, false);
            selectionHighlight = Instantiate(viewConfig.cardSelectionPrefab, cardSelectionHolder.transform).GetComponent<CardViewColorSelection>();
            selectionHighlight.SetColor(cardInfoAsset.GetCardRarityRepresentationSelectionHighlight(card.rarity), cardGameAsset);

            selectionHighlight.gameObject.SetActive(true);

            // The frame shows straight away only in the summary strip; reveal-list rows keep it
            // hidden until RevealCardAnimFinished.
            SetSelection(rewardData.ownerType == EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY);
        }
        else if (rewardData.reward.obj is ProductAsset)
        {
            //instantiate the new object
            ProductAsset product = rewardData.reward.obj as ProductAsset;
            if (product != null)
            {
                if (product.uiPrefabRes != null)
                {
                    // If the prefab cannot be acquired, no visual is created and the row only
                    // shows its label.
                    GameObject prefab = product.uiPrefabRes.Acquire();
                    if (prefab != null)
                    {
                        rewardItemObj = Instantiate(prefab).GetComponent<Gfx2DRect>();
                        rewardItemObj.gameObject.SetActive(true);
                        rewardItemObj.transform.SetParent(cardHolder.transform);
                        rewardItemObj.size = cardHolder.size;
                        rewardItemObj.RefreshLayout();
                    }
                }
            }
        }

        // Same rule as the selection frame: summary rows show the count at once, reveal rows wait
        // for RevealCardAnimFinished.
        ShowNoOfCopies(rewardData.ownerType == EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY);

        // When the row has a Gfx2DAnimate_AlphaInChildren, its alpha is re-applied after the
        // children above were added.
        Gfx2DAnimate_AlphaInChildren alpha = gameObject.GetComponent<Gfx2DAnimate_AlphaInChildren>();
        if (alpha != null)
            alpha.UpdateAlpha();

        cardHolder.RefreshLayout();
    }

    public void ShowNoOfCopies(bool isActive)
    {
        cardNoOfCopies.gameObject.SetActive(isActive);
    }

    public void SetSelection(bool isActive)
    {
        cardSelectionHolder.gameObject.SetActive(isActive);
        cardSelectionHolder.RefreshLayout();
    }

    /// <summary>
    /// Relayouts the row and turns on the copies label and selection frame that SetItem left hidden
    /// for reveal-list rows.
    /// </summary>
    public void RevealCardAnimFinished()
    {
        gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
        ShowNoOfCopies(true);
        SetSelection(true);
    }

    /// <summary>
    /// RevealNextReward fires HIDE_CARD on the previous row before adding the next; this is the
    /// step that deactivates and destroys that row's GameObject.
    /// </summary>
    public void HideCardAnimFinished()
    {
        gameObject.SetActive(false);
        Util.Destroy(gameObject);
    }

    /// <summary>
    /// Rarity used to pick reveal and hide animations; non-card rewards fall back to the trigger
    /// component's defaultRarity.
    /// </summary>
    public Rarity GetItemRarity()
    {
        OpenBoxRewardTemplateItemData rewardData = data as OpenBoxRewardTemplateItemData;
        if (rewardData.reward.obj is CardAsset)
        {
            return (rewardData.reward.obj as CardAsset).rarity;
        }

        return cardAnimTriggers.defaultRarity;
    }
}

/// <summary>
/// Input for the box window: which box, why it is opened and what to run when the reveal finishes.
/// </summary>
public class OpenBoxWndContext : Gfx2DWindowContext
{
    public int productBoxId;
    public UnityAction onWindowClosed;
    public bool isFreeBox;
    public Origin origin;
    public string message;
    /// <summary>
    /// Sent instead of productBoxId only when origin is PVP_INCENTIVE; -1 by default.
    /// </summary>
    public int pvpIncentiveId;
    
    public OpenBoxWndContext(int _productBoxId, Origin _origin = Origin.UNSPECIFIED, UnityAction _onWindowClosed = null, string _message = null, int _pvpIncentiveId = -1)
    {
        productBoxId = _productBoxId;
        onWindowClosed = _onWindowClosed;
        // Derived from origin, so FREE_BOX is the only origin that moves the next free box time
        // and reopens the shop on close.
        isFreeBox = (_origin == Origin.FREE_BOX);
        origin = _origin;
        message = _message;
        pvpIncentiveId = _pvpIncentiveId;
    }

    [Serializable]
    public enum Origin
    {
        UNSPECIFIED,
        REWARDS,
        FREE_BOX,
        SHOP_BOUGHT_BOX,
        GIFT_BOX,
        PVP_INCENTIVE,
    }
};

public class OpenBoxWndContent : MenuWindowContent
{
    /// <summary>
    /// Closed until the first accepted tap starts OpenBox; from then on every accepted tap reveals
    /// a reward. Only OnOpen sets it back to closed.
    /// </summary>
    private enum BoxState
    {
        BOX_CLOSED = 1,
        BOX_OPENED,
    }

    [Header("description")]
    public List<Reward> rewardsList;

    public Gfx2DMesh_Text menuTitle;
    public Gfx2DRect boxHolder;
    public Gfx2DMesh_Sprite noOfCardsHolder;
    public Gfx2DMesh_Text noOfCards;
    public Gfx2DRect btnSkip;
    [Tooltip("min time between 2 reveal card anims (reveal + hide card animations duration);  if the time between taps is less than deltaTimeBetweenTaps, the animation will be skipped")]
    public float deltaTimeBetweenTaps = 0.15f;
    public Gfx2DListCtrlLite rewardsItemsList;
    public Gfx2DListCtrl summaryList;
    public GameObject tapToOpen;
    public GameObject tapToContinue;
    public Gfx2DMesh_TextNoColor giftMessage;

    private GameObject boxObj;
    private BoxState currentBoxState;
    /// <summary>
    /// Blocks taps while the box opens and while a reveal runs; cleared by the OpenBox coroutine
    /// and by EnableInput.
    /// </summary>
    private bool ignoreInput;
    private BoxAnimationsComponent boxAnimsComp;
    /// <summary>
    /// False until the server reply is processed, so taps before then are dropped.
    /// </summary>
    private bool rewardsReceived;
    /// <summary>
    /// Cards still hidden in the box, counted down by UpdateNoOfCardsInBox.
    /// </summary>
    private int currentNoOfCards;
    /// <summary>
    /// Time.time of the previous reveal tap, compared against deltaTimeBetweenTaps.
    /// </summary>
    private float lastOpenTapTimestamp;
    private string boxName;
    private OpenBoxWndContext cachedContext;

    /// <summary>
    /// Builds a GET RequestOpenPlayerIncentive for the incentive id and queues it on
    /// RequestManagerPlayer; the reply goes to the same success and error handlers as a shop box.
    /// </summary>
    static private void TryOpenIncentiveBox(int _rewardId, RequestBase.RequestCompletionDelegate _onSucess, RequestBase.RequestCompletionDelegate _onError)
    {
        RequestOpenPlayerIncentive requestIncentive = new RequestOpenPlayerIncentive(RequestManagerPlayer.Instance);
        requestIncentive.Init(RequestBase.MethodEnum.get, _rewardId);
        requestIncentive.SetCallbacks(_onSucess, _onError);
        RequestManagerPlayer.Instance.MakeRequest(requestIncentive);
    }

    /// <summary>
    /// Turns the payload into rewards, credits them to the inventory, orders them for reveal and
    /// then shows the tap-to-open prompt or the gift message.
    /// </summary>
    private void OnOpenSuccess(RequestBase req)
    {
        string responsePayload = req.GetResponsePayload();

        ServerRewardsEnv rewardsEnv = new ServerRewardsEnv();

        try
        {
            // The payload is wrapped as the value of a "rewards" field so JsonUtility can fill
            // ServerRewardsEnv, which fills object fields rather than a top-level value. A parse
            // exception is logged and the env stays as constructed.
            responsePayload = "{\"rewards\": " + responsePayload + "}";
            JsonUtility.FromJsonOverwrite(responsePayload, rewardsEnv);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        List<Reward> giveRewards = new List<Reward>();
        foreach (var reward in rewardsEnv)
        {
            giveRewards.Add((Reward)reward);
        }
        // Rewards are credited before any animation plays, so closing the window early does not
        // hold them back.
        User.Instance.GetInventory.GiveRewards(giveRewards);

        if (cachedContext.isFreeBox)
        {
            // Next free box = current server time plus the configured interval in hours, e.g.
            // 14:00 with an interval of 4 gives 18:00.
            ShopManager.Instance.nextFreeBoxDate = ServerTime.Instance.GetServerTime().AddHours(SystemSettings.Instance.GetFreeBoxInterval);
            Debug.Log("FREEBOX AfterOpenBox" + ShopManager.Instance.nextFreeBoxDate.ToString());
        }

        rewardsList = giveRewards.ConvertAll<Reward>(x => { return x; });
        // Sort orders by type descending and, for two card rewards of the same type, by rarity
        // ascending; Reverse then flips this. Because rewards are popped from the end, higher type
        // values are revealed first and, among cards, the highest rarity comes last. Example:
        // cards of rarity 1, 3, 2 sort to 1, 2, 3, reverse to 3, 2, 1 and are revealed 1, 2, 3.
        rewardsList.Sort(delegate (Reward x, Reward y) {
            return x.type == y.type ?
                (x.obj is CardAsset && y.obj is CardAsset ? (x.obj as CardAsset).rarity.CompareTo((y.obj as CardAsset).rarity) : y.type.CompareTo(x.type))
                : y.type.CompareTo(x.type);
        });
        rewardsList.Reverse();

        rewardsReceived = true;

        // With no gift message the generic tap prompt is shown; otherwise the message panel takes
        // its place. OpenBox hides both.
        if (string.IsNullOrEmpty(cachedContext.message))
        {
            tapToOpen.gameObject.SetActive(true);
        }
        else
        {
            giftMessage.transform.parent.gameObject.SetActive(true);
            giftMessage.SetText(cachedContext.message);
        }

        btnSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// onWindowClosed is not run on this path, because only RevealNextReward calls it.
    /// </summary>
    private void OnOpenError(RequestBase req)
    {
        // closing the window so we can properly reinitialize it
        WindowManager.Instance.CloseWindow();
    }

    /// <summary>
    /// Resets all reveal state before sending the request, so a window opened again starts from a
    /// closed box with an empty reward list.
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();

        summaryList.Clear();
        rewardsItemsList.Clear();

        // Cached because the request callbacks and OnClose read it after OnOpen returns.
        cachedContext = GetContext<OpenBoxWndContext>();
        int _productBoxId = cachedContext.productBoxId;

        GachaBoxElement boxElement = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(_productBoxId);
        boxName = boxElement.name;

        menuTitle.SetText(boxName);

        ProductAsset boxProduct = StaticDataManager.Instance.GetGachaBoxTableData.GetProductAssetForGacha(_productBoxId);
        AddBox(boxProduct);

        noOfCardsHolder.gameObject.SetActive(false);
        tapToContinue.gameObject.SetActive(false);

        currentBoxState = BoxState.BOX_CLOSED;
        ignoreInput = false;
        // The first reveal tap is therefore compared against the moment the window opened.
        lastOpenTapTimestamp = Time.time;

        btnSkip.gameObject.SetActive(false);

        // Cleared before the request is sent, so leftovers from an earlier opening cannot be
        // revealed.
        rewardsList.Clear();
        tapToOpen.gameObject.SetActive(false);
        giftMessage.transform.parent.gameObject.SetActive(false);
        rewardsReceived = false;

        // PVP incentive boxes are opened by incentive id; every other origin opens productBoxId
        // through ShopServer.
        if (cachedContext.origin == OpenBoxWndContext.Origin.PVP_INCENTIVE)
            TryOpenIncentiveBox(cachedContext.pvpIncentiveId, OnOpenSuccess, OnOpenError);
        else
            ShopServer.TryOpenBox(cachedContext.productBoxId, OnOpenSuccess, OnOpenError);

        Onboarding.SendEventStartOnboardingBoxReward(cachedContext.origin);
        Onboarding.SendEventEndOnboardingBoxReward(cachedContext.origin);
    }

    /// <summary>
    /// Tutorials stay blocked while the window is up; OnClose allows them again.
    /// </summary>
    public override void OnOpenComplete()
    {
        base.OnOpenComplete();
        Rect2D.RefreshLayout();
        
        TutorialManager.canActivateTutorial = false;
    }

    /// <summary>
    /// After the base close, drops the box visual, reopens the shop for free boxes and allows
    /// tutorials again.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        Onboarding.SendEventEndOnboardingBoxOpen(cachedContext.origin);
        //this solves problem with nested menus
        if (boxObj != null)
        {
            Util.Destroy(boxObj);
            boxObj = null;
        }

        if (cachedContext.isFreeBox)
        {
            WindowManager.Instance.OpenShopMenuAsync();
        }

        TutorialManager.canActivateTutorial = true;
    }

    /// <summary>
    /// Shows the product's box prefab in boxHolder and keeps its BoxAnimationsComponent, which
    /// OpenBox and OnTapToContinue use to fire open and tap animations. A null product leaves
    /// boxObj and boxAnimsComp as they were.
    /// </summary>
    private void AddBox(ProductAsset _productBox)
    {
        if (_productBox == null)
            return;

        var boxPrefab = _productBox.uiPrefabRes.Acquire();
        if (boxPrefab != null)
            boxObj = Instantiate(boxPrefab);

        boxObj.SetActive(true);

        boxAnimsComp = boxObj.GetComponent<BoxAnimationsComponent>();

        boxObj.transform.SetParent(boxHolder.transform);
        boxHolder.RefreshLayout();
    }

    /// <summary>
    /// Adds a reveal-list row and fires REVEAL_CARD or REVEAL_CARD_WITHOUT_ANIM for its rarity;
    /// _clearList empties the list first, which OnBtnSkip uses so only the final reward remains.
    /// </summary>
    private void AddReward(Reward _reward, bool _clearList = false, bool _useFadeIn = true)
    {
        OpenBoxRewardTemplateItemData rewardItem = new OpenBoxRewardTemplateItemData(_reward, EntityListItemData.OwnerType.REWARDS_SCREEN);

        if (_clearList)
        {
            rewardsItemsList.Clear();
        }

        rewardsItemsList.AddItem(rewardItem, false);
        // The new row is always the last item; its zOffset is lowered by 10 before the layout
        // refresh.
        rewardsItemsList.itemList[rewardsItemsList.itemList.Count - 1].Rect2D.zOffset += -10;

        rewardsItemsList.Rect2D.RefreshLayout();

        OpenBoxRewardTemplateItem item = rewardsItemsList.itemList[rewardsItemsList.itemList.Count - 1] as OpenBoxRewardTemplateItem;
        if (_useFadeIn)
            item.cardAnimTriggers.SetTrigger(OpenBoxRewardAnimTriggers.TriggerType.REVEAL_CARD, item.GetItemRarity());
        else
            item.cardAnimTriggers.SetTrigger(OpenBoxRewardAnimTriggers.TriggerType.REVEAL_CARD_WITHOUT_ANIM, item.GetItemRarity());
    }

    /// <summary>
    /// Adds the reward to the summary strip unless an entry with SameAs already exists. The
    /// previous last entry loses its frame either way, so after a duplicate no entry is
    /// highlighted.
    /// </summary>
    private void AddSummaryReward(Reward _reward)
    {
        OpenBoxRewardTemplateItemData rewardItem = new OpenBoxRewardTemplateItemData(_reward, EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY);

        if (summaryList.itemList.Count > 0)
        {
            (summaryList.itemList[summaryList.itemList.Count - 1] as OpenBoxRewardTemplateItem).SetSelection(false);
        }

        bool sameReward = false;
        foreach (OpenBoxRewardTemplateItem item in summaryList.itemList)
        {
            if ((item.data as OpenBoxRewardTemplateItemData).reward.SameAs(_reward))
            {
                sameReward = true;
            }
        }

        if (!sameReward)
        {
            summaryList.AddItem(rewardItem, true);
        }
    }

    /// <summary>
    /// Coroutine for the first tap: fires the box's OPEN_BOX event when it has one, hides prompts
    /// and title, blocks input for 1.5 s and then reveals the first reward.
    /// </summary>
    private IEnumerator OpenBox()
    {
        var boxOpenEvent = boxAnimsComp.GetAnimEvent(BoxAnimationsComponent.BoxAnimType.OPEN_BOX);
        if (boxOpenEvent != null)
        {
            boxOpenEvent.Invoke();
        }

        currentBoxState = BoxState.BOX_OPENED;
        tapToOpen.gameObject.SetActive(false);
        giftMessage.transform.parent.gameObject.SetActive(false);
        menuTitle.gameObject.SetActive(false);

        ignoreInput = true;
        yield return new WaitForSeconds(1.5f);
        ignoreInput = false;

        // currentBoxState is now BOX_OPENED, so this takes the reveal branch without the tap-box
        // animation.
        OnTapToContinue(false);

        // The card counter, reveal prompt and skip button appear only for boxes with an open
        // event, 1.5 s after the first reveal.
        if (boxOpenEvent != null)
        {
            yield return new WaitForSeconds(1.5f);
            noOfCardsHolder.gameObject.SetActive(true);
            tapToContinue.GetComponentInChildren<LocalizedTextsComponent>(true).SetText("TXT_TAP_TO_REVEAL");
            tapToContinue.SetActive(true);

            GachaBoxElement gachaBox = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(cachedContext.productBoxId);
            currentNoOfCards = gachaBox.totalCards;
            noOfCards.SetText(currentNoOfCards.ToString());

            // Skip is offered only from the configured player level upward.
            if (User.Instance.Level >= SystemSettings.Instance.MinLevelToSkipOpenBoxAnims)
                btnSkip.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shared by screen taps and the back key. The first accepted tap opens the box; later ones
    /// optionally play the tap-box animation and reveal the next reward.
    /// </summary>
    public void OnTapToContinue(bool _useTapBoxAnim)
    {
        if (ignoreInput || !rewardsReceived)
            return;

        switch (currentBoxState)
        {
            case BoxState.BOX_CLOSED:
                StartCoroutine(OpenBox());
                Onboarding.SendEventStartOnboardingBoxOpen(cachedContext.origin);
                break;
            case BoxState.BOX_OPENED:
                if (_useTapBoxAnim)
                {
                    UnityEvent tapBoxEvent = boxAnimsComp.GetAnimEvent(BoxAnimationsComponent.BoxAnimType.TAP_BOX);
                    if (tapBoxEvent != null)
                    {
                        tapBoxEvent.Invoke();
                    }
                }

                // Input stays blocked until EnableInput runs, which AddSummaryRewardItem does.
                ignoreInput = true;
                // Fade is used only when taps are more than deltaTimeBetweenTaps apart: with the
                // default 0.15, taps at 2.00 s and 2.10 s give 0.10 and reveal without animation,
                // while 2.00 s and 2.30 s fade.
                RevealNextReward(Time.time - lastOpenTapTimestamp > deltaTimeBetweenTaps);

                lastOpenTapTimestamp = Time.time;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Once no rewards remain it closes the window and runs the context's onWindowClosed, which is
    /// how OpenRewardsBoxesWndContent moves on to its next box.
    /// </summary>
    public void RevealNextReward(bool _useFadeIn = true)
    {
        //update the element currently displayed
        if (rewardsItemsList.itemList.Count > 0)
        {
            OpenBoxRewardTemplateItem currItem = rewardsItemsList.itemList[rewardsItemsList.itemList.Count - 1] as OpenBoxRewardTemplateItem;
            if (_useFadeIn)
            {
                currItem.ShowNoOfCopies(false);
                // With fade, HIDE_CARD takes over and HideCardAnimFinished destroys the row;
                // without fade the row is only deactivated and stays in itemList.
                currItem.cardAnimTriggers.SetTrigger(OpenBoxRewardAnimTriggers.TriggerType.HIDE_CARD, currItem.GetItemRarity());
            }
            else
            {
                currItem.gameObject.SetActive(false);
            }
        }

        //add the next reward
        if (rewardsList != null && rewardsList.Count > 0)
        {
            // The last element is the next reward, given the ordering built in OnOpenSuccess.
            AddReward(rewardsList[rewardsList.Count - 1], false, _useFadeIn);
            rewardsList.RemoveAt(rewardsList.Count - 1);
        }
        else
        {
            WindowManager.Instance.CloseWindow();
            if (cachedContext.onWindowClosed != null)
                cachedContext.onWindowClosed();
        }
    }

    /// <summary>
    /// Public hook for a row that finished its reveal: records the reward in the summary, scrolls
    /// the strip and lifts the input block set by OnTapToContinue.
    /// </summary>
    public void AddSummaryRewardItem(OpenBoxRewardTemplateItem _item)
    {
        AddSummaryReward((_item.data as OpenBoxRewardTemplateItemData).reward);
        ScrollToTheLastSummaryItem();
        EnableInput();
    }

    /// <summary>
    /// Back acts as a tap with the tap-box animation instead of running the base back handling.
    /// </summary>
    public override void OnKeyBackPressed()
    {
        OnTapToContinue(true);
    }

    /// <summary>
    /// Non-card rewards leave the counter alone. Example: totalCards 5, a reward of 2 copies shows
    /// 3, then a reward of 3 reaches 0, swaps the prompt to the continue text and hides the
    /// counter.
    /// </summary>
    public void UpdateNoOfCardsInBox(OpenBoxRewardTemplateItem _currentItem)
    {
        OpenBoxRewardTemplateItemData itemReward = _currentItem.data as OpenBoxRewardTemplateItemData;
        if (itemReward.reward.obj is CardAsset)
        {
            currentNoOfCards -= (_currentItem.data as OpenBoxRewardTemplateItemData).itemCount;
            if (currentNoOfCards > 0)
                noOfCards.SetText(currentNoOfCards.ToString());
            else
            {
                tapToContinue.GetComponentInChildren<LocalizedTextsComponent>().SetText("TXT_TAP_TO_CONTINUE");
                noOfCardsHolder.gameObject.SetActive(false);
            }
        }
    }

    public void EnableInput()
    {
        ignoreInput = false;
    }

    /// <summary>
    /// Every pending reward goes to the summary, with duplicates skipped by AddSummaryReward, and
    /// only the final one also replaces the reveal list, shown without animation. The counter is
    /// hidden rather than counted down.
    /// </summary>
    public void OnBtnSkip()
    {
        while (rewardsList != null && rewardsList.Count > 0)
        {
            if (rewardsList.Count == 1)
            {
                AddReward(rewardsList[rewardsList.Count - 1], true, false);
            }
            AddSummaryReward(rewardsList[rewardsList.Count - 1]);
            rewardsList.RemoveAt(rewardsList.Count - 1);
        }

        btnSkip.gameObject.SetActive(false);
        noOfCardsHolder.gameObject.SetActive(false);
        ScrollToTheLastSummaryItem();
    }

    /// <summary>
    /// Does nothing for product rewards or for cards without a built cardInstance.
    /// </summary>
    public void OpenCardDetailsForCard()
    {
        var selectedElement = summaryList.GetSelectedItem() as OpenBoxRewardTemplateItem;

        if ((selectedElement.data as OpenBoxRewardTemplateItemData).reward.obj is CardAsset && selectedElement.cardInstance != null)
        {
            MenuCardDetailsWndContext menuCardDetailsCtx = new MenuCardDetailsWndContext()
            {
                card = selectedElement.cardInstance,
                showInventoryDetails = true
            };

            WindowManager.Instance.OpenWindow("cardDetailsMenu", false, menuCardDetailsCtx);
        }
    }

    /// <summary>
    /// Scrolls only when the content is wider than the mask; an offset equal to the full content
    /// width asks for the far end.
    /// </summary>
    private void ScrollToTheLastSummaryItem()
    {
        if (summaryList.contentRect.size.x > summaryList.maskRect.size.x)
        {
            summaryList.horizontalOffset = summaryList.contentRect.size.x;
            //second calls adjust possition to what it is in cotnrol and not in content
            summaryList.OnUpdateLayout(false);
        }
    }
}
