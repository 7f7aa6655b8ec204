using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEditor.Events;
using Legal;
using MelmeVio;
using PELDENOR.AssetBundles;

/// <summary>
/// The game's scenes as the editor would have saved them: each builder makes the scene's root
/// objects and sets the fields whose value matters (data assets from Assets/, prefab templates,
/// lists); everything else is left for the engine stand-in's blank placeholders.
/// </summary>
public static class Scenes
{
    public const string LoaderScene = "LoaderScene";
    public const string MainScene = "MainScene";

    /// <summary>
    /// Registers scene 0 ("EULAPreload"), "LoaderScene", "MainScene" and "ScenePivot" in build order,
    /// and the prefab the game loads from Resources.
    /// </summary>
    public static void RegisterAll()
    {
        EngineHost.RegisterScene("EULAPreload", BuildEULAPreload);
        EngineHost.RegisterScene(LoaderScene, BuildLoaderScene);
        EngineHost.RegisterScene(MainScene, BuildMainScene);
        EngineHost.RegisterScene(ScenePivot.sceneName, () => new GameObject("ScenePivot", typeof(ScenePivot)));
        BattlePrefab.Register();
        EngineHost.RegisterPrefab("Resources/UnityGenericPopup", UnityGenericPopupPrefab<UnityGenericPopup>);
        EngineHost.RegisterPrefab("Resources/UnityGenericIconPopup", UnityGenericPopupPrefab<UnityGenericIconPopup>);
        EngineHost.RegisterPrefab("Resources/LoadingImage", () => new GameObject("LoadingImage", typeof(Gfx2DMesh_Sprite)));
        // The art the products name (ProductAsset.uiPrefabRes: boxes, the avatar) and the daily login's reward icons (its items' clientIds, in the mandatory bundle).
        foreach (string box in new[] { "box_basic", "box_gift" })
        {
            EngineHost.RegisterPrefab("Resources/Boxes/" + box, () => BoxArt(box));
        }
        EngineHost.RegisterPrefab("Resources/Avatars/avatar_1", () => new GameObject("avatar_1", typeof(Gfx2DRect)));
        foreach (string currency in new[] { "currency_gold", "currency_diamond" })
        {
            EngineHost.RegisterPrefab("Bundles/DailyLogin/" + currency, () => new GameObject(currency, typeof(Gfx2DRect), typeof(DailyLoginSmallItemUI)));
            EngineHost.RegisterPrefab("Resources/Currencies/" + currency + "_small", () => new GameObject(currency, typeof(Gfx2DRect)));
        }
        // The daily deals' tiles (ProductAsset.uiFullPrefabRes) of the products they give.
        foreach (string product in new[] { "currency_gold", "card_veteran" })
        {
            EngineHost.RegisterPrefab("Resources/DailyDeals/" + product, DealArt);
        }
    }

    public static SystemSettings Settings { get { return EngineHost.LoadAsset<SystemSettings>("Settings/SystemSettings"); } }

    // ---- scene 0: free-space gate and the legal documents ----
    static void BuildEULAPreload()
    {
        new GameObject("GameQuality").AddComponent<GameQuality>().qualityData = EngineHost.LoadAsset<GameQualityData>("Settings/GameQualityData");
        EULAPreload preload = new GameObject("EULAPreload").AddComponent<EULAPreload>();
        preload.systemSettings = Settings;
        preload.serverPrefab = ServerPrefab();

        LegalManager legal = new GameObject("LegalManager").AddComponent<LegalManager>();
        legal.requestSet = EngineHost.LoadAsset<RequestsDataAsset>("Legal/RequestsDataAsset");
        legal.mainGameSceneName = LoaderScene;
        legal.analyticsManagerPrefab = AnalyticsManagerPrefab();
        legal.logoPanel = Child<RectTransform>(legal, "LogoPanel");
        // The documents' panel shows once they have arrived; Play pages through them.
        legal.legalPanel = Child<RectTransform>(legal, "LegalPanel");
        legal.legalPanel.gameObject.SetActive(false);
        legal.continueButton = Child<Button>(legal.legalPanel, "ContinueButton");
        legal.continueButton.onClick.AddListener(legal.OnPlay);
        // The agree box: ticked, Play shows in place of its greyed twin; each document clears it.
        legal.dummyButton = Child<Button>(legal.legalPanel, "DummyButton");
        legal.continueButton.gameObject.SetActive(false);
        legal.eulaAgreeToggle = Child<Toggle>(legal.legalPanel, "AgreeToggle");
        ToggleHelper agree = legal.eulaAgreeToggle.gameObject.AddComponent<ToggleHelper>();
        agree.checkEvent = new UnityEvent();
        UnityEventTools.AddBoolPersistentListener(agree.checkEvent, legal.continueButton.gameObject.SetActive, true);
        UnityEventTools.AddBoolPersistentListener(agree.checkEvent, legal.dummyButton.gameObject.SetActive, false);
        agree.uncheckEvent = new UnityEvent();
        UnityEventTools.AddBoolPersistentListener(agree.uncheckEvent, legal.continueButton.gameObject.SetActive, false);
        UnityEventTools.AddBoolPersistentListener(agree.uncheckEvent, legal.dummyButton.gameObject.SetActive, true);
        UnityEventTools.AddVoidPersistentListener(legal.eulaAgreeToggle.onValueChanged, agree.OnToggle);
        legal.loadingGameText = Child<Text>(legal.legalPanel, "LoadingGameText");
        legal.loadingGameText.gameObject.SetActive(false);
        legal.playTextList = new List<Text> { Child<Text>(legal.continueButton, "PlayText") };
    }

    // ---- LoaderScene: the splash and the asset bundles ----
    static void BuildLoaderScene()
    {
        MelmeVioSplashScreen splash = new GameObject("SplashScreen", typeof(Gfx2DRect)).AddComponent<MelmeVioSplashScreen>();
        splash.serverPrefab = ServerPrefab();
        splash.analyticsManagerPrefab = AnalyticsManagerPrefab();
        splash.localSettingsPrefab = Prefab("LocalSettings", typeof(LocalSettings), typeof(ManagerComponent));
        splash.progressBar = ProgressBar(splash);
        splash.cycleImages = CycleImages(splash);

        AssetBundlesManager bundles = new GameObject("AssetBundlesManager").AddComponent<AssetBundlesManager>();
        bundles.abSpecificData = EngineHost.LoadAsset<AssetBundlesSpecificData>("Settings/AssetBundlesSpecificData");
    }

    // ---- MainScene: the UI, the managers and the boot ----
    static void BuildMainScene()
    {
        GameObject cameraObject = new GameObject("UICamera", typeof(Camera), typeof(Gfx2DGameCamera));
        UICamera uiCamera = cameraObject.AddComponent<UICamera>();
        Gfx2DCanvas canvas = Child<Gfx2DCanvas>(uiCamera, "Canvas");
        canvas.theCamera = cameraObject.GetComponent<Camera>();
        // The canvas' input: the receivers that may take a tap now.
        canvas.gameObject.AddComponent<Gfx2DInputManager>();
        uiCamera.uiParent = Child<Gfx2DRect>(canvas, "UI");
        WindowManager windows = uiCamera.uiParent.gameObject.AddComponent<WindowManager>();
        windows.windowsParent = uiCamera.uiParent;
        windows.windows = Windows(windows);

        LoadingScreen loading = Child<LoadingScreen>(canvas, "LoadingScreen");
        loading.gameObject.AddComponent<Gfx2DRect>();
        loading.splashScreenUIComponents = Prefab("SplashScreenUI", typeof(Gfx2DRect));
        loading.loadingProgressBar = ProgressBar(loading);
        loading.cycleImages = CycleImages(loading);
        uiCamera.loadingScreen = loading.gameObject;

        UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
        ui.canvas = canvas;
        ui.uiCamera = uiCamera;
        ui.connectionWidget = ConnectingWidget(canvas);

        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.audioSource1 = Child<AudioSource>(audio, "Music1");
        audio.audioSource2 = Child<AudioSource>(audio, "Music2");
        audio.sfxSource = Child<AudioSource>(audio, "Sfx");

        GameplayManager gameplay = Manager<GameplayManager>(30);
        gameplay.levelManager = gameplay.gameObject.AddComponent<LevelManager>();
        gameplay.levelManager.productsAsset = EngineHost.LoadAsset<MelmeVioProductsAsset>("Meta/MelmeVioProductsAsset");

        Manager<SerializationManager>(0);
        Manager<TimeManager>(10);
        Manager<LocalizedTextsManager>(20).asset = EngineHost.LoadAsset<LocalizedTextsAsset>("Texts/LocalizedTextsAsset");
        Manager<CardAbilityManager>(40).cardAbilityManagerAsset = EngineHost.LoadAsset<CardAbilityManagerAsset>("Cards/CardAbilityManagerAsset");
        Manager<CardManager>(41).cardManagerAsset = EngineHost.LoadAsset<CardManagerAsset>("Cards/CardManagerAsset");
        Manager<CardMetaManager>(42).cardMetaAsset = EngineHost.LoadAsset<CardMetaAsset>("Cards/CardMetaAsset");
        Manager<CardViewManager>(43);
        Manager<ScenarioManager>(50).scenarioManagerAsset = EngineHost.LoadAsset<ScenarioManagerAsset>("Scenarios/ScenarioManagerAsset");
        TutorialManager tutorial = Manager<TutorialManager>(51);
        tutorial.tutorialAsset = EngineHost.LoadAsset<TutorialAsset>("Tutorial/TutorialAsset");
        tutorial.tutorialMenuAsset = EngineHost.LoadAsset<TutorialMenuAsset>("Tutorial/TutorialMenuAsset");
        tutorial.menuTutorialHandPrefab = Prefab("TutorialHand", typeof(Gfx2DRect));
        StoryManager stories = Manager<StoryManager>(52);
        // The stories the scene's StoryManager holds.
        JsonUtility.FromJsonOverwrite(EngineHost.LoadAsset<TextAsset>("Stories/StoryManager").text, stories);
        stories.storyWidget = StoryWidget(canvas);
        Manager<QuestsManager>(60);
        Manager<ShopManager>(61);
        Manager<UnlockManager>(62);
        Manager<NewObjectManager>(63);
        Manager<GenericAnnouncementManager>(70);
        Manager<BattleStatisticsManager>(80);

        new GameObject("UserEnergyManager", typeof(UserEnergyManager));
        new GameObject("MenuNotificationsManager", typeof(MelmeVio.Managers.MenuNotificationsManager));
        new GameObject("LocalNotificationManager", typeof(LocalNotidicationManager_Specific));
        BattlePrefab.AddToMainScene();
        new GameObject("GameApp", typeof(GameApp));
    }

    /// <summary>
    /// Window ids as the code opens them, each with the content its window shows: templates kept
    /// in the scene under an inactive object, so only the copies the window manager opens wake.
    /// </summary>
    static List<WindowManager.WindowDef> Windows(WindowManager manager)
    {
        Transform templates = new GameObject("WindowTemplates").transform;
        templates.gameObject.SetActive(false);
        CardInfoAsset cardInfo = EngineHost.LoadAsset<CardInfoAsset>("Cards/CardInfoAsset");
        List<WindowManager.WindowDef> list = new List<WindowManager.WindowDef>();
        Func<string, Type, Gfx2DWindowContent> add = (id, content) =>
        {
            WindowManager.WindowDef def = new WindowManager.WindowDef { id = id, content = (Gfx2DWindowContent)Child<Gfx2DRect>(templates, id).gameObject.AddComponent(content) };
            list.Add(def);
            return def.content;
        };
        MenuSagaBattlesWndContent saga = (MenuSagaBattlesWndContent)add("sagaBattlesMenu", typeof(MenuSagaBattlesWndContent));
        BottomBar(saga, manager);
        // A button per battle of the adventure scenario, each handing its battle id to the menu.
        foreach (ScenarioBattle battle in EngineHost.LoadAsset<ScenarioManagerAsset>("Scenarios/ScenarioManagerAsset").Scenarios.Find(s => s.type == Scenario.Type.ADVENTURE).battles)
        {
            Gfx2DInputReceiverGeneric button = Tappable(UI<Gfx2DRect>(saga, "Battle" + battle.id));
            UnityEventTools.AddIntPersistentListener(button.onPointerClick, saga.OnBattlePressed, battle.id);
            TutorialTarget(button, ActiveTutorialTargetIdEnum.SagaBattleItem);
        }
        // A tap skips the video.
        MenuSagaIntroVideoWndContent video = (MenuSagaIntroVideoWndContent)add("sagaIntroVideoMenu", typeof(MenuSagaIntroVideoWndContent));
        Tappable(video, video.OnTouch);
        // The intro's animation starts the dialogue, whose end lets it go on to the name entry or the first tutorial battle.
        MenuTutorialIntroWndContent intro = (MenuTutorialIntroWndContent)add("tutorialIntroMenu", typeof(MenuTutorialIntroWndContent));
        intro.gameObject.AddComponent<Animator>();
        intro.storyId = new StoryIdEnum { m_value = "tutorialIntro" };
        intro.dialogueDismissed = new UnityEvent();
        UnityEventTools.AddPersistentListener(intro.dialogueDismissed, intro.DialogueFinished);
        // Its clip's events: the dialogue once the intro has shown; in the state "DialogueComplete" leads to, the next step.
        UnityEventTools.AddPersistentListener(intro.gameObject.AddComponent<AnimationClipEvent>().onEvent, intro.StartDialogue);
        AnimationClipEvent outro = intro.gameObject.AddComponent<AnimationClipEvent>();
        outro.afterBool = "DialogueComplete";
        UnityEventTools.AddPersistentListener(outro.onEvent, intro.StartTutorial);
        // Play, close, and the deck change in its section (shown where the battle lets the deck be chosen).
        MenuSagaConfirmBattleWndContent confirm = (MenuSagaConfirmBattleWndContent)add("sagaConfirmBattleMenu", typeof(MenuSagaConfirmBattleWndContent));
        TutorialTarget(TapButton(confirm, "Play", confirm.OnPlayBattleConfirmed), ActiveTutorialTargetIdEnum.SagaStartBattleButton);
        TapButton(confirm, "Close", confirm.CloseWindow);
        confirm.changeDeckSection = UI<Gfx2DRect>(confirm, "ChangeDeckSection");
        TapButton(confirm.changeDeckSection, "ChangeDeck", confirm.OnBtnChangeDeck);
        TutorialBattleWndContent tutorialBattles = (TutorialBattleWndContent)add("tutorialBattlesMenu", typeof(TutorialBattleWndContent));
        tutorialBattles.battlesCtrl = UI<Gfx2DListCtrl>(tutorialBattles, "Battles");
        // One row a battle: a tap selects it, Start enters it, Back goes to the saga menu.
        tutorialBattles.battlesCtrl.Rect2D.size = new Vector2(1200, 100);
        tutorialBattles.battlesCtrl.maskRect = UI<Gfx2DRect>(tutorialBattles.battlesCtrl, "Mask");
        tutorialBattles.battlesCtrl.maskRect.size = new Vector2(1200, 100);
        tutorialBattles.battlesCtrl.contentRect = UI<Gfx2DRect>(tutorialBattles.battlesCtrl.maskRect, "Rows");
        tutorialBattles.battlesCtrl.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
        TutorialBattleItem tutorialBattle = UI<TutorialBattleItem>(tutorialBattles.battlesCtrl, "Battle");
        tutorialBattle.Rect2D.size = new Vector2(600, 100);
        tutorialBattle.profileName = UI<Gfx2DMesh_Text>(tutorialBattle, "Name");
        tutorialBattle.itemBackground = tutorialBattle.gameObject.AddComponent<Gfx2DMesh_Sprite>();
        tutorialBattle.parentListCtrl = tutorialBattles.battlesCtrl;
        tutorialBattles.battlesCtrl.templateItem = tutorialBattle;
        TapButton(tutorialBattles, "Start", tutorialBattles.OnStartPress);
        TapButton(tutorialBattles, "Back", tutorialBattles.OnBackBtnPressed);
        MenuPhonecallsWndContent phonecalls = (MenuPhonecallsWndContent)add("phonecallsMenu", typeof(MenuPhonecallsWndContent));
        BottomBar(phonecalls, manager);
        // The player's standing portrait: its avatar's art, in the avatar's frame.
        phonecalls.userPortrait = UI<MenuStandingPortrait>(phonecalls, "UserPortrait");
        phonecalls.userPortrait.standingPortraitAvatarPrefab = Prefab<StandingPortrait>("StandingPortraitAvatar", portrait => portrait.portraitParent = UI<Gfx2DRect>(portrait, "Art"));
        // The time left before the next call; its lock shows or hides the call.
        phonecalls.counterComp = UI<TimeLockedComponent>(phonecalls, "Counter");
        phonecalls.counterComp.mainMenubuttonType = MainMenuItemType.MenuPhonecalls;
        phonecalls.counterComp.onStateChanged = new UnityEvent();
        UnityEventTools.AddPersistentListener(phonecalls.counterComp.onStateChanged, phonecalls.UpdateTimeLockedComponent);
        // The call's slot: play it, or change the deck.
        phonecalls.holderBattle = UI<Gfx2DRect>(phonecalls, "Call");
        TutorialTarget(TapButton(phonecalls.holderBattle, "Play", phonecalls.OnPlayBtnPressed), ActiveTutorialTargetIdEnum.PhonecallsBattleButton);
        phonecalls.btnChangeDeck = TapButton(phonecalls.holderBattle, "ChangeDeck", phonecalls.OnSelectDeckBtnPressed).GetComponent<Gfx2DRect>();
        // The name typed on the on-screen keyboard.
        EnterNameWndContent enterName = (EnterNameWndContent)add("enterNameMenu", typeof(EnterNameWndContent));
        enterName.nameField = UI<FakeInputField>(enterName, "NameField");
        enterName.nameField.textField = UI<Gfx2DMesh_Text>(enterName.nameField, "Text");
        MenuDailyLoginWndContent dailyLogin = (MenuDailyLoginWndContent)add("dailyLoginMenu", typeof(MenuDailyLoginWndContent));
        dailyLogin.dailyLoginItemsList = List<DailyLoginItem>(dailyLogin, "Days");
        TapButton(dailyLogin, "Collect", dailyLogin.OnCollectBtnPressed);
        dailyLogin.closeBtn = TapButton(dailyLogin, "Close", dailyLogin.OnCloseBtnPressed).gameObject;
        dailyLogin.myAgendaTabPrefab = Prefab<MyAgendaTabsContainer>("AgendaTabs", agenda =>
        {
            MyAgentaTab tab = UI<MyAgentaTab>(agenda, "DailyLogin");
            tab.windowId = "dailyLoginMenu";
            agenda.tabs.Add(tab);
        }).gameObject;
        MenuEnergyRefillWndContent refill = (MenuEnergyRefillWndContent)add("energyRefillPopup", typeof(MenuEnergyRefillWndContent));
        TapButton(refill, "Refill", refill.OnBtnRefill);
        TapButton(refill, "Close", manager.CloseWindow);
        MenuShopWndContent shop = (MenuShopWndContent)add("shopMenu", typeof(MenuShopWndContent));
        BottomBar(shop, manager);
        shop.shopList = UI<ShopCtrlList>(shop, "Offers");
        ShopListItem column = UI<ShopListItem>(shop.shopList, "Column");
        column.dealsList = List<ItemDailyDeal>(column, "Deals");
        // A tap on a deal claims it, or opens its details when it gives more than currency.
        ItemDailyDeal deal = (ItemDailyDeal)column.dealsList.templateItem;
        UnityEventTools.AddObjectPersistentListener<Gfx2DListItem>(Tappable(deal).onPointerClick, deal.OnItemPressed, deal);
        TutorialTarget(deal, ActiveTutorialTargetIdEnum.DailyDealsFreeDeal);
        shop.shopList.templateItem = column;
        MenuDailyDealsDetailsWndContent dealDetails = (MenuDailyDealsDetailsWndContent)add("dailyDealsConfirmPopup", typeof(MenuDailyDealsDetailsWndContent));
        TapButton(dealDetails, "Collect", dealDetails.CollectDeal);
        // The box's reveal and summary lists show its rewards; the box's own art (its product's) animates the opening.
        // A tap anywhere opens the box and reveals the next reward; the skip button moves the rest to the summary.
        OpenBoxWndContent openBox = (OpenBoxWndContent)add("openBoxMenu", typeof(OpenBoxWndContent));
        UnityEventTools.AddBoolPersistentListener(Tappable(UI<Gfx2DRect>(openBox, "TapArea")).onPointerClick, openBox.OnTapToContinue, true);
        openBox.btnSkip = TapButton(openBox, "Skip", openBox.OnBtnSkip).GetComponent<Gfx2DRect>();
        openBox.rewardsItemsList = UI<Gfx2DListCtrlLite>(openBox, "Reveal");
        openBox.rewardsItemsList.templateItem = BoxReward(openBox, cardInfo);
        openBox.summaryList = UI<Gfx2DListCtrl>(openBox, "Summary");
        openBox.summaryList.templateItem = openBox.rewardsItemsList.templateItem;
        openBox.tapToContinue = UI<Gfx2DRect>(openBox, "TapToContinue").gameObject;
        UI<LocalizedTextsComponent>(openBox.tapToContinue.transform, "Text");
        openBox.giftMessage = UI<Gfx2DMesh_TextNoColor>(UI<Gfx2DRect>(openBox, "Gift"), "Message");
        add("openRewardsBoxesMenu", typeof(OpenRewardsBoxesWndContent));
        MenuCardDetailsWndContent details = (MenuCardDetailsWndContent)add("cardDetailsMenu", typeof(MenuCardDetailsWndContent));
        details.cardUiDetailsPrefab = CardPrefab().gameObject;
        details.cardPrefab = CardPrefab().cardInfoPrefab;
        // Its buttons: close (the window below resumes), the card's upgrade, the shop.
        UnityEventTools.AddBoolPersistentListener(TapButton(details, "Close", null).onPointerClick, manager.CloseWindow, true);
        TutorialTarget(TapButton(details, "Upgrade", details.OnUpgradeBtnPressed), ActiveTutorialTargetIdEnum.CardUpgradeButton);
        TapButton(details, "GoToShop", details.OnGoToShopBtnPressed);
        MenuCardUpgradeWndContent upgrade = (MenuCardUpgradeWndContent)add("cardUpgradeMenu", typeof(MenuCardUpgradeWndContent));
        upgrade.cardPrefab = CardPrefab().gameObject;
        upgrade.upgradeCostUI = new List<MelmeVio.UI.UICost> { UI<MelmeVio.UI.UICost>(upgrade, "Cost") };
        // What the go-to-shop window says the player lacks; the upgrade and close buttons.
        upgrade.noGoldLocalizedText = "TXT_UPGRADE_NO_GOLD";
        upgrade.noCopiesLocalizedText = "TXT_UPGRADE_NO_COPIES";
        TutorialTarget(TapButton(upgrade, "Upgrade", upgrade.OnUpgradeBtnPressed), ActiveTutorialTargetIdEnum.CardUpgradeButton);
        // The button's show animation: its last event tells the window the button is up.
        upgrade.upgradeBtnAnimHandler = UI<UpgradeButtonAnimHandler>(upgrade, "UpgradeButtonAnim");
        UnityEventTools.AddPersistentListener(upgrade.upgradeBtnAnimHandler.gameObject.AddComponent<AnimationClipEvent>().onEvent, upgrade.upgradeBtnAnimHandler.OnUpgradeBtnVisible);
        upgrade.upgradeBtnAnimHandler.onUpgradeBtnVisible = new UnityEvent();
        UnityEventTools.AddPersistentListener(upgrade.upgradeBtnAnimHandler.onUpgradeBtnVisible, upgrade.OnUpgradeBtnVisibleAnimFinished);
        TapButton(upgrade, "Close", upgrade.CloseWindow);
        // One button per mana cost, card type and rarity; a press selects it in its row.
        MenuCardsFiltersWndContent filters = (MenuCardsFiltersWndContent)add("cardsFiltersMenu", typeof(MenuCardsFiltersWndContent));
        filters.manaList = UI<ManaFiltersList>(filters, "Mana");
        filters.manaList.itemsList = FilterButtons<ManaFiltersItem>(filters.manaList, filters.manaList.SelectItem, 7, (b, i) => b.manaValue = i + 1);
        CardType[] types = { CardType.ACTION, CardType.ENCOUNTER, CardType.ALLY };
        filters.typeList = UI<TypeFiltersList>(filters, "Type");
        filters.typeList.itemsList = FilterButtons<TypeFiltersItem>(filters.typeList, filters.typeList.SelectItem, types.Length, (b, i) => b.typeValue = types[i]);
        filters.rarityList = UI<RarityFiltersList>(filters, "Rarity");
        filters.rarityList.itemsList = FilterButtons<RarityFiltersItem>(filters.rarityList, filters.rarityList.SelectItem, 4, (b, i) => b.rarityValue = Rarity.COMMON + i);
        TapButton(filters, "Done", filters.OnDoneBtnPressed);
        MenuCardCollectionWndContent collection = (MenuCardCollectionWndContent)add("cardCollectionMenu", typeof(MenuCardCollectionWndContent));
        BottomBar(collection, manager);
        (collection.cardsCollectionPage, collection.cardsCollectionCommon) = Collection(collection, ActiveTutorialTargetIdEnum.CardsCollectionCard);
        TutorialTarget(TapButton(collection, "Decks", collection.OnDecksBtnPressed), ActiveTutorialTargetIdEnum.CardsCollectionDecksTab);
        MenuDeckEditWndContent deckEdit = (MenuDeckEditWndContent)add("deckEditMenu", typeof(MenuDeckEditWndContent));
        deckEdit.cardInfoAsset = cardInfo;
        (deckEdit.cardsCollectionPage, deckEdit.cardsCollectionCommon) = Collection(deckEdit, ActiveTutorialTargetIdEnum.DeckEditCollectionCard);
        deckEdit.cardsCountTotalText = UI<Gfx2DMesh_Text>(deckEdit, "CardsTotal");
        // Its text is the deck's size, formatted by the window.
        LocalizedTextsComponent total = deckEdit.cardsCountTotalText.gameObject.AddComponent<LocalizedTextsComponent>();
        total.textId = "TXT_DECK_CARDS_TOTAL";
        total.setTextAtStart = false;
        deckEdit.deckEditCardsList = UI<DeckEditCardsList>(deckEdit, "Deck");
        Gfx2DListCtrlDrag rows = deckEdit.deckEditCardsList.listCtrl = UI<Gfx2DListCtrlDrag>(deckEdit.deckEditCardsList, "Rows");
        // The deck's rows one under the other at the collection's right; a tap on one opens its card's details.
        rows.gameObject.AddComponent<Gfx2DLayoutGroupGrid>().paddingSpacing = 10;
        rows.Rect2D.size = deckEdit.deckEditCardsList.GetComponent<Gfx2DRect>().size = new Vector2(400, 900);
        rows.Rect2D.position = deckEdit.deckEditCardsList.GetComponent<Gfx2DRect>().position = new Vector2(1400, 100);
        rows.maskRect = deckEdit.deckEditCardsList.GetComponent<Gfx2DRect>();
        rows.itemSelection = true;
        rows.templateItem = rows.dragItemPrefab = Prefab<DeckEditCardItem>("DeckRow", row =>
        {
            row.cardInfoAsset = cardInfo;
            row.Rect2D.size = new Vector2(380, 80);
            TutorialTarget(row, ActiveTutorialTargetIdEnum.DeckEditDeckCard);
        });
        // A card dragged between the collection and the deck: over the other list it shows as that
        // list's item (in the holders), dropped there it is added or removed. The holders' items wake
        // with the window (blank, taking no taps) so they hold their parts when first set; the end
        // of a drag hides them.
        deckEdit.holderForNormalCardDrag = UI<Gfx2DRect>(deckEdit, "CardDrag");
        deckEdit.holderForDeckEditCardDrag = UI<Gfx2DRect>(deckEdit, "RowDrag");
        Gfx2DListCtrlLiteDrag cards = deckEdit.cardsCollectionPage.cardsListDraw;
        foreach (var (from, other, holder, dragged) in new[] { (cards, (Gfx2DListCtrlLiteDrag)rows, deckEdit.holderForDeckEditCardDrag, (Gfx2DListItem)rows.templateItem),
            ((Gfx2DListCtrlLiteDrag)rows, cards, deckEdit.holderForNormalCardDrag, cards.templateItem) })
        {
            from.dragOut = true;
            from.dropTarget = from.Rect2D;
            Gfx2DListItem altItem = UnityEngine.Object.Instantiate(dragged);
            altItem.Rect2D.SetParent(holder);
            Array.ForEach(altItem.GetComponents<Gfx2DInputReceiverBase>(), r => r.enabled = false);
            from.altDragAndDropElements = new List<DragAndDropTargetClass> { new DragAndDropTargetClass(other.Rect2D, altItem, new UnityEvent()) };
            from.onTargetModified = new UnityEvent();
            UnityEventTools.AddPersistentListener(from.onTargetModified, deckEdit.OnTargetModified);
            from.onTargetDropped = new UnityEvent();
            UnityEventTools.AddPersistentListener(from.onTargetDropped, deckEdit.OnTargetDropped);
        }
        TutorialTarget(TapButton(deckEdit, "Done", deckEdit.OnDoneBtnPressed), ActiveTutorialTargetIdEnum.DeckEditDoneButton);
        TapButton(deckEdit, "DeckInfo", deckEdit.OnDeckInfoIconPressed);
        TapButton(deckEdit, "Back", deckEdit.OnBackBtnPressed);
        deckEdit.onDeckNameChangedEvent = new StringEvent();
        UnityEventTools.AddPersistentListener(deckEdit.onDeckNameChangedEvent, deckEdit.OnDeckNameChanged);
        GenericPopupHelper.PopupDefinitionButton discard = PopupButton("TXT_DISCARD", manager.CloseWindow);
        UnityEventTools.AddBoolPersistentListener(discard.onClick, deckEdit.OnDiscardChanges, false);
        deckEdit.popUpsHandler = Child<GenericPopupHelperLocalized>(deckEdit, "Popups");
        deckEdit.popUpsHandler.popupDef = new List<GenericPopupHelper.PopupDefinition>
        {
            Popup("deck_full", "TXT_DECK_FULL", false, PopupButton("TXT_OK", manager.CloseWindow)),
            Popup("insuficient_cards", "TXT_DECK_INSUFFICIENT_CARDS", true, PopupButton("TXT_OK", manager.CloseWindow)),
            Popup("discard_changes", "TXT_DECK_DISCARD_CHANGES", false, PopupButton("TXT_CANCEL", manager.CloseWindow), discard),
        };
        MenuDecksCollectionWndContent decks = (MenuDecksCollectionWndContent)add("decksCollectionMenu", typeof(MenuDecksCollectionWndContent));
        BottomBar(decks, manager);
        decks.decksList = DeckItems(decks);
        TutorialTarget(decks.decksList.templateItem, ActiveTutorialTargetIdEnum.CardsCollectionCurrentDeck);
        TapButton(decks, "Cards", decks.OnCardsBtnPressed);
        MenuDeckSelectWndContent deckSelect = (MenuDeckSelectWndContent)add("deckSelectMenu", typeof(MenuDeckSelectWndContent));
        deckSelect.decksList = DeckItems(deckSelect);
        // The deck's name, typed on the on-screen keyboard after a tap on rename; close resumes the editor.
        MenuDeckInfoWndContent deckInfo = (MenuDeckInfoWndContent)add("deckInfoMenu", typeof(MenuDeckInfoWndContent));
        deckInfo.nameField = UI<FakeInputField>(deckInfo, "NameField");
        deckInfo.nameField.textField = UI<Gfx2DMesh_Text>(deckInfo.nameField, "Text");
        TapButton(deckInfo, "Rename", deckInfo.OnRenameBtnPressed);
        UnityEventTools.AddBoolPersistentListener(TapButton(deckInfo, "Close", null).onPointerClick, manager.CloseWindow, true);
        MenuGachaDetailsWndContent gachaDetails = (MenuGachaDetailsWndContent)add("gachaDetailsPopup", typeof(MenuGachaDetailsWndContent));
        gachaDetails.cardsPerRarityList = List<GachaCardRarityListElem>(gachaDetails, "Rarities");
        TapButton(gachaDetails, "Buy", gachaDetails.OnBuyBtnPressed);
        gachaDetails.noCurrencyLocalizedText = "TXT_NO_CURRENCY_BOX";
        // Each rarity's row in its colour.
        ((GachaCardRarityListElem)gachaDetails.cardsPerRarityList.templateItem).colorsForRarity = new List<GachaCardRarityListElem.RarityColorPair>
        {
            new GachaCardRarityListElem.RarityColorPair { rarity = Rarity.COMMON, color = Color.white },
            new GachaCardRarityListElem.RarityColorPair { rarity = Rarity.RARE, color = new Color(0.2f, 0.5f, 1f) },
            new GachaCardRarityListElem.RarityColorPair { rarity = Rarity.EPIC, color = new Color(0.7f, 0.3f, 1f) },
            new GachaCardRarityListElem.RarityColorPair { rarity = Rarity.LEGENDARY, color = new Color(1f, 0.6f, 0f) },
        };
        MenuGoToShopWndContent goToShop = (MenuGoToShopWndContent)add("goToShopMenu", typeof(MenuGoToShopWndContent));
        TapButton(goToShop, "GoToShop", goToShop.OnGoToShopBtnPressed);
        MenuShopBuyBundleWndContent buyBundle = (MenuShopBuyBundleWndContent)add("shopBuyBundleMenu", typeof(MenuShopBuyBundleWndContent));
        TapButton(buyBundle, "Buy", buyBundle.OnBuyBtnPressed);
        buyBundle.noCurrencyLocalizedText = "TXT_NO_CURRENCY_BUNDLE";
        // The options (the MenuSettings button's window): the toggles, news, about, the links and the account's profile link; back closes it.
        MenuOptionsWndContent options = (MenuOptionsWndContent)add("optionsMenu", typeof(MenuOptionsWndContent));
        options.menuMusic = OptionsEntry(options, "Music", MenuOptionsMenuEntry.OptionsMenuType.MUSIC_MENU, true);
        options.menuSFX = OptionsEntry(options, "Sound", MenuOptionsMenuEntry.OptionsMenuType.SFX_MENU, true);
        options.menuNotifications = OptionsEntry(options, "Notifications", MenuOptionsMenuEntry.OptionsMenuType.NOTIFICATIONS_MENU, true);
        foreach (var (name, type) in new[] { ("News", MenuOptionsMenuEntry.OptionsMenuType.NEWS_MENU), ("About", MenuOptionsMenuEntry.OptionsMenuType.ABOUT_MENU), ("Support", MenuOptionsMenuEntry.OptionsMenuType.SUPPORT_MENU),
            ("PrivacyPolicy", MenuOptionsMenuEntry.OptionsMenuType.PRIVACY_POLICY_MENU), ("Eula", MenuOptionsMenuEntry.OptionsMenuType.EULA_MENU),
            ("Account", MenuOptionsMenuEntry.OptionsMenuType.JALVABEX_ACCOUNT_MENU) })
        {
            OptionsEntry(options, name, type, false);
        }
        options.userID = UI<Gfx2DMesh_TextNoColor>(options, "UserId");
        options.version = UI<Gfx2DMesh_TextNoColor>(options, "Version");
        // Static texts; its close or back closes it.
        TapButton(add("aboutMenu", typeof(MenuWindowContent)), "Close", manager.CloseWindow);
        MenuStarterPackWndContent starterPack = (MenuStarterPackWndContent)add("starterPackMenu", typeof(MenuStarterPackWndContent));
        starterPack.onCloseWindow = new UnityEngine.Events.UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(starterPack.onCloseWindow, starterPack.OnKeyBackPressed);
        // Its buy and close buttons; the box's currencies and a row per card of its rarity.
        TapButton(starterPack, "Buy", starterPack.BuyStarterPack);
        TapButton(starterPack, "Close", starterPack.OnKeyBackPressed);
        starterPack.currencyList = List<RewardCurrencyItem>(starterPack, "Currencies");
        starterPack.rarityList = List<StarterPackRarityItem>(starterPack, "Rarities");
        ((StarterPackRarityItem)starterPack.rarityList.templateItem).iconsForRarity = new List<StarterPackRarityItem.RarityIconPair>
        {
            new StarterPackRarityItem.RarityIconPair { rarity = Rarity.COMMON },
            new StarterPackRarityItem.RarityIconPair { rarity = Rarity.RARE },
            new StarterPackRarityItem.RarityIconPair { rarity = Rarity.EPIC },
            new StarterPackRarityItem.RarityIconPair { rarity = Rarity.LEGENDARY },
        };
        // The profile's pages (the MenuProfile button's window): the player's avatar.
        MenuProfileTabPageList profile = Child<MenuProfileTabPageList>(add("profileMenu", typeof(MenuWindowContent)), "Pages");
        profile.pages.Add(Child<MenuProfileTabPage>(profile, "Avatar"));
        profile.pages[0].userAvatarHolder = Child<Gfx2DRect>(profile.pages[0], "AvatarHolder").gameObject;
        profile.pages[0].tabPageList = profile;
        MenuCurrencyRewardCardDetailsWndContent currencyReward = (MenuCurrencyRewardCardDetailsWndContent)add("currencyRewardCardDetailsMenu", typeof(MenuCurrencyRewardCardDetailsWndContent));
        TapButton(currencyReward, "Close", currencyReward.OnCloseAction);
        QuestCompletedWndContent quest = (QuestCompletedWndContent)add("questCompleted", typeof(QuestCompletedWndContent));
        quest.questItemPrefab = Prefab<MenuQuestsItem>("QuestItem", item => item.QuestDescPart = UI<Gfx2DMesh_Text>(item, "Description").gameObject).gameObject;
        quest.questItemBackground = UI<Gfx2DRect>(quest, "Background").gameObject;
        quest.templateItemSizeFactor = 0.9f;
        // No menu tutorial targets the claim: one running under the window leaves it on.
        TapButton(quest, "Claim", quest.CloseMenu);
        // The cards a level or battle unlocks, one slot each.
        BattleRewardCardUnlockWndContent unlock = (BattleRewardCardUnlockWndContent)add("battleRewardCardUnlockMenu", typeof(BattleRewardCardUnlockWndContent));
        unlock.elems = Array.ConvertAll(new[] { "Slot1", "Slot2", "Slot3" }, slot => UI<Gfx2DRect>(unlock, slot).gameObject);
        unlock.cardPrefab = CardPrefab();
        // A tap goes on; its button shows the next level's cards, whose window closes back to it.
        TapButton(unlock, "TapToContinue", unlock.OnTapToContinue);
        TapButton(unlock, "NextLevel", unlock.OnNextLevel);
        BattleRewardNextCardUnlockWndContent next = (BattleRewardNextCardUnlockWndContent)add("nextLevelUnlocksMenu", typeof(BattleRewardNextCardUnlockWndContent));
        next.elems = Array.ConvertAll(new[] { "Slot1", "Slot2", "Slot3" }, slot => UI<Gfx2DRect>(next, slot).gameObject);
        next.cardPrefab = CardPrefab();
        next.localizedTitle = "TXT_NEXT_LEVEL_UNLOCKS";
        TapButton(next, "Close", next.OnBtnClose);
        // The popups dim the screen through a renderer on their own object; a press outside or on a button without action of its own dismisses them.
        foreach (GenericPopup popup in new[] { (GenericPopup)add("genericPopup", typeof(GenericPopup)), (GenericPopup)add("genericIconPopup", typeof(GenericIconPopup)) })
        {
            popup.gameObject.AddComponent<MeshRenderer>();
            Tappable(popup);
            popup.dismissPopupEvent = new UnityEvent();
            UnityEventTools.AddPersistentListener(popup.dismissPopupEvent, manager.CloseWindow);
        }
        GenericAnnouncementPopup announcement = (GenericAnnouncementPopup)add("genericAnnouncement", typeof(GenericAnnouncementPopup));
        TapButton(announcement, "OK", announcement.OnBtnOk);
        return list;
    }

    // ---- MainScene's prefabs and parts ----
    /// <summary>
    /// A card of the menus: the card page (its view and its info box) in the frame that shows the
    /// player's copies and badges; in a collection, a menu tutorial's target.
    /// </summary>
    static CardFullWithUIDetailsItem CardPrefab(ActiveTutorialTargetIdEnum tutorialTarget = ActiveTutorialTargetIdEnum.None)
    {
        CardInfoAsset cardInfo = EngineHost.LoadAsset<CardInfoAsset>("Cards/CardInfoAsset");
        return Prefab<CardFullWithUIDetailsItem>(tutorialTarget == ActiveTutorialTargetIdEnum.None ? "Card" : "Card" + tutorialTarget, card =>
        {
            if (tutorialTarget != ActiveTutorialTargetIdEnum.None)
            {
                TutorialTarget(card, tutorialTarget);
            }
            Tappable(card);
            card.Rect2D.size = new Vector2(200, 300);
            card.cardInfoAssetRepresentation = cardInfo;
            card.cardInfoPrefab = Prefab<CardFullItem>("CardPage", page =>
            {
                Tappable(page);
                page.cardViewSelector = UI<CardViewSelector>(page, "View");
                page.cardViewSelector.localView = UI<CardViewDetail>(page.cardViewSelector, "Detail");
                page.cardInfoBox = UI<CardFullItemInfoBox>(page, "InfoBox");
                page.cardInfoBox.cardInfoAssetRepresentation = cardInfo;
                page.cardInfoBox.cardActionsDescriptionAssets = EngineHost.LoadAsset<CardActionsDescriptionAssets>("Cards/CardActionsDescriptionAssets");
            }).gameObject;
        });
    }

    /// <summary>
    /// A card collection: its page (a list of the menus' cards, each the given menu tutorial
    /// target), its class bookmarks, and its filters, whose choice and clearing reach the collection.
    /// </summary>
    static (CardsCollectionCommonPage, CardsCollectionCommon) Collection(Component window, ActiveTutorialTargetIdEnum cardTarget)
    {
        CardsCollectionCommonPage page = UI<CardsCollectionCommonPage>(window, "Page");
        page.cardsListDraw = UI<Gfx2DListCtrlLiteDrag>(page, "Cards");
        page.cardsListDraw.templateItem = page.cardsListDraw.dragItemPrefab = CardPrefab(cardTarget);
        // The cards in rows of five left of the deck; a tap on one opens its details.
        page.cardsListDraw.gameObject.AddComponent<Gfx2DLayoutGroupGrid>().columns = 5;
        page.cardsListDraw.Rect2D.size = new Vector2(1100, 900);
        page.cardsListDraw.Rect2D.position = new Vector2(100, 100);
        page.cardsListDraw.itemSelection = true;
        page.cardsListDraw.dropTarget = page.cardsListDraw.Rect2D;
        CardsCollectionCommon collection = UI<CardsCollectionCommon>(window, "Collection");
        collection.classFilterPrefab = Prefab<ClassBookmarkList>("ClassBookmarks", bookmarks =>
        {
            foreach (ClassBookmarkType type in new[] { ClassBookmarkType.AGENCY, ClassBookmarkType.UNIT, ClassBookmarkType.THE_CULT, ClassBookmarkType.CHURCH, ClassBookmarkType.NEUTRALS })
            {
                UI<ClassBookmarkItem>(bookmarks, type.ToString()).type = type;
            }
            bookmarks.bookmarks.AddRange(bookmarks.GetComponentsInChildren<ClassBookmarkItem>(true));
        }).gameObject;
        collection.onCardsFiltersChosen = new CardsFiltersUnityEvent();
        UnityEventTools.AddPersistentListener(collection.onCardsFiltersChosen, collection.OnCardsFiltersChosen);
        collection.onClearFiltersBtnPressed = new UnityEvent();
        UnityEventTools.AddPersistentListener(collection.onClearFiltersBtnPressed, collection.ClearFilters);
        // The filters button opens the filters window; its clear button shows while filters apply.
        collection.filtersBtn = UI<CardsCollectionFiltersButton>(collection, "Filters");
        Tappable(collection.filtersBtn, collection.OnCardsFiltersBtnPressed);
        collection.filtersBtn.clearButton = UI<Gfx2DWindowButton>(collection.filtersBtn, "Clear");
        return (page, collection);
    }

    /// <summary>
    /// A list of the player's decks, one under the other; a tap on a deck reports it.
    /// </summary>
    static Gfx2DListCtrlLite DeckItems(Component window)
    {
        Gfx2DListCtrlLite list = List<MenuDeckItem>(window, "Decks");
        list.gameObject.AddComponent<Gfx2DLayoutGroupGrid>().paddingSpacing = 10;
        list.templateItem.Rect2D.size = new Vector2(600, 120);
        Tappable(list.templateItem, ((MenuDeckItem)list.templateItem).OnItemPressed);
        return list;
    }

    /// <summary>
    /// count filter buttons, each set by set(button, index); a press selects the button in its row.
    /// </summary>
    static List<T> FilterButtons<T>(Component row, UnityAction<MonoBehaviour> select, int count, Action<T, int> set) where T : CardsFilterItemBase
    {
        List<T> buttons = new List<T>();
        for (int i = 0; i < count; i++)
        {
            T button = UI<T>(row, "Filter" + i);
            set(button, i);
            UnityEventTools.AddObjectPersistentListener<MonoBehaviour>(button.onClick, select, button);
            buttons.Add(button);
        }
        return buttons;
    }

    /// <summary>
    /// The main menus' bottom bar: a button per main menu, each opening its window (the shop
    /// fetches its offers first) and locked, under its lock, until the battle listing it (the
    /// phone calls': the features table) opens it; the cards' and phone calls' lead the menu
    /// tutorials that start there.
    /// </summary>
    static void BottomBar(MainFrameTemplateWndContent menu, WindowManager manager)
    {
        SideBar(menu);
        menu.m_bottomContainer = UI<MainMenuBottomContainer>(menu, "BottomBar");
        foreach (var (type, id) in new[] { (MainMenuItemType.MenuPlay, "sagaBattlesMenu"), (MainMenuItemType.MenuCards, "cardCollectionMenu"),
            (MainMenuItemType.MenuShop, "shopMenu"), (MainMenuItemType.MenuPhonecalls, "phonecallsMenu"),
            (MainMenuItemType.MenuProfile, "profileMenu"), (MainMenuItemType.MenuSettings, "optionsMenu") })
        {
            MainMenuButton button = UI<MainMenuButton>(menu.m_bottomContainer, type.ToString());
            button.mainMenubuttonType = type;
            button.windowId = id;
            Tappable(button, type == MainMenuItemType.MenuShop ? (UnityAction)manager.OpenShopMenuAsync : button.OnPressed);
            UnlockComponent unlock = button.gameObject.AddComponent<UnlockComponent>();
            unlock.mainMenuItemType = type;
            unlock.lockObject = UI<Gfx2DRect>(button, "Lock");
            TutorialTarget(button, (ActiveTutorialTargetIdEnum)Enum.Parse(typeof(ActiveTutorialTargetIdEnum), "Main" + type));
            button.menuTutorialSteps = type == MainMenuItemType.MenuCards ? new List<TutorialMenuStep> { TutorialMenuStep.UPGARDE_TUT_GO_TO_CARDS, TutorialMenuStep.DECK_EDIT_TUT_GO_TO_CARDS }
                : type == MainMenuItemType.MenuPhonecalls ? new List<TutorialMenuStep> { TutorialMenuStep.PHONECALLS_TUT_PHONECALLS_BTN } : new List<TutorialMenuStep>();
            menu.m_bottomContainer.buttons.Add(button);
        }
    }

    /// <summary>
    /// The main menus' side bar: the player's coins, diamonds, energy and level, and the starter
    /// pack's icon, whose tap opens the offer.
    /// </summary>
    static void SideBar(MainFrameTemplateWndContent menu)
    {
        MainMenuTopContainer bar = menu.m_sideContainer = UI<MainMenuTopContainer>(menu, "SideBar");
        bar.coinsText = UI<Gfx2DMesh_Text>(bar, "Coins");
        bar.diamondsText = UI<Gfx2DMesh_Text>(bar, "Diamonds");
        bar.energyText = UI<Gfx2DMesh_Text>(bar, "Energy");
        bar.levelText = UI<Gfx2DMesh_Text>(bar, "Level");
        bar.starterPackIcon = TapButton(bar, "StarterPack", bar.OnStarterPackPressed).gameObject;
    }

    /// <summary>
    /// An entry of the options: pressed, it shows so; a tap hands it to the window; a toggle's
    /// entry shows its state as ON or OFF.
    /// </summary>
    static MenuOptionsMenuEntry OptionsEntry(MenuOptionsWndContent options, string name, MenuOptionsMenuEntry.OptionsMenuType type, bool toggle)
    {
        MenuOptionsMenuEntry entry = UI<MenuOptionsMenuEntry>(options, name);
        entry.menuType = type;
        if (toggle)
        {
            entry.menuBtnContentType = MenuOptionsMenuEntry.OptionsMenuBtnContentType.ON_OFF_MENU;
            entry.onOffText = UI<Gfx2DMesh_Text>(entry, "OnOff");
            (entry.onText, entry.offText, entry.txtONColor, entry.txtOFFColor) = ("ON", "OFF", Color.white, Color.gray);
        }
        UnityEventTools.AddPersistentListener(entry.onPressed, entry.OnBtnPressed);
        UnityEventTools.AddPersistentListener(entry.onReleased, entry.OnBtnReleased);
        UnityEventTools.AddObjectPersistentListener(entry.onClick, options.OnBtnPressed, entry);
        return entry;
    }

    static GenericPopupHelper.PopupDefinition Popup(string id, string body, bool format, params GenericPopupHelper.PopupDefinitionButton[] buttons)
    {
        return new GenericPopupHelper.PopupDefinition { definitionId = id, bodyText = body, hasFormatString = format,
            type = buttons.Length == 2 ? GenericPopupLayoutEnum.TWO_BUTTONS : GenericPopupLayoutEnum.MESSAGE_BUTTONS, buttons = new List<GenericPopupHelper.PopupDefinitionButton>(buttons) };
    }

    static GenericPopupHelper.PopupDefinitionButton PopupButton(string text, UnityAction call)
    {
        GenericPopupHelper.PopupDefinitionButton button = new GenericPopupHelper.PopupDefinitionButton { buttonText = text, onClick = new UnityEvent() };
        UnityEventTools.AddPersistentListener(button.onClick, call);
        return button;
    }

    /// <summary>
    /// The connecting feedback a waiting request shows: hidden, with its loading icon and tips.
    /// </summary>
    static ConnectionWidget ConnectingWidget(Component canvas)
    {
        ConnectionWidget widget = UI<ConnectionWidget>(canvas, "ConnectionWidget");
        widget.loadingIconHolder = UI<Gfx2DRect>(widget, "LoadingIcon");
        widget.loadingIconPrefab = Prefab("LoadingIcon", typeof(Gfx2DRect));
        NotificationWidget tips = widget.notificationWidget = UI<NotificationWidget>(widget, "Tips");
        tips.textMessage = UI<Gfx2DMesh_Text>(tips, "Text");
        tips.animator = tips.gameObject.AddComponent<Animator>();
        // Its clip's events: a tip shown a while fades out, whose own clip's end lets the next one in.
        UnityEventTools.AddPersistentListener(tips.gameObject.AddComponent<AnimationClipEvent>().onEvent, tips.NotificationFadeOutAnim);
        AnimationClipEvent fadeOut = Child<AnimationClipEvent>(tips, "FadeOutClip");
        fadeOut.gameObject.SetActive(false);
        tips.onFadeOutAnim = new UnityEvent();
        UnityEventTools.AddBoolPersistentListener(tips.onFadeOutAnim, fadeOut.gameObject.SetActive, true);
        UnityEventTools.AddBoolPersistentListener(fadeOut.onEvent, fadeOut.gameObject.SetActive, false);
        UnityEventTools.AddPersistentListener(fadeOut.onEvent, tips.NotificationAnimFinished);
        widget.tooltipAsset = EngineHost.LoadAsset<TextsTooltipsAsset>("Texts/TextsTooltipsAsset");
        widget.gameObject.SetActive(false);
        return widget;
    }

    /// <summary>
    /// The talking heads' widget the stories show in: the speaker's line with its title; a tap on it
    /// dismisses the line.
    /// </summary>
    static GameObject StoryWidget(Component canvas)
    {
        StoryWidget widget = UI<StoryWidget>(canvas, "StoryWidget");
        widget.storyLine = UI<StoryLineComponent>(widget, "StoryLine");
        widget.storyLine.boxTitle = UI<Gfx2DMesh_Text>(UI<Gfx2DRect>(widget.storyLine, "TitleFrame"), "Title");
        Tappable(widget, widget.OnTap);
        return widget.gameObject;
    }

    /// <summary>
    /// A reward of the open-box window, kept in its reveal list. Its reveal animation (a clip of
    /// two seconds; at once without animation) ends by showing the copies, counting the box's cards
    /// left and handing the reward to the summary, which lets the next tap in; its hide animation
    /// ends by removing the card.
    /// </summary>
    static OpenBoxRewardTemplateItem BoxReward(OpenBoxWndContent openBox, CardInfoAsset cardInfo)
    {
        OpenBoxRewardTemplateItem reward = UI<OpenBoxRewardTemplateItem>(openBox.rewardsItemsList, "BoxReward");
        reward.cardItemPrefab = CardPrefab().gameObject;
        reward.cardInfoAsset = cardInfo;
        reward.cardGameAsset = EngineHost.LoadAsset<CardGameAsset>("Battle/CardGameAsset");
        AnimationClipEvent reveal = Child<AnimationClipEvent>(reward, "RevealClip");
        reveal.time = 2f;
        reveal.gameObject.SetActive(false);
        UnityEvent revealed = new UnityEvent();
        UnityEventTools.AddPersistentListener(revealed, reward.RevealCardAnimFinished);
        UnityEventTools.AddObjectPersistentListener<OpenBoxRewardTemplateItem>(revealed, openBox.UpdateNoOfCardsInBox, reward);
        UnityEventTools.AddObjectPersistentListener<OpenBoxRewardTemplateItem>(revealed, openBox.AddSummaryRewardItem, reward);
        reveal.onEvent = revealed;
        UnityEvent play = new UnityEvent(), hide = new UnityEvent();
        UnityEventTools.AddBoolPersistentListener(play, reveal.gameObject.SetActive, true);
        UnityEventTools.AddPersistentListener(hide, reward.HideCardAnimFinished);
        reward.cardAnimTriggers = reward.gameObject.AddComponent<OpenBoxRewardAnimTriggers>();
        reward.cardAnimTriggers.boxRewardTriggersList = new List<OpenBoxRewardAnimTriggers.BoxRewardTrigger>
        {
            new OpenBoxRewardAnimTriggers.BoxRewardTrigger { trigger = OpenBoxRewardAnimTriggers.TriggerType.REVEAL_CARD, cardRarity = Rarity.NONE, rewardEvent = play },
            new OpenBoxRewardAnimTriggers.BoxRewardTrigger { trigger = OpenBoxRewardAnimTriggers.TriggerType.REVEAL_CARD_WITHOUT_ANIM, cardRarity = Rarity.NONE, rewardEvent = revealed },
            new OpenBoxRewardAnimTriggers.BoxRewardTrigger { trigger = OpenBoxRewardAnimTriggers.TriggerType.HIDE_CARD, cardRarity = Rarity.NONE, rewardEvent = hide },
        };
        return reward;
    }

    /// <summary>
    /// A daily deal's tile: its backgrounds and buttons by state, the reward shown as its currency
    /// or as a card, and its price.
    /// </summary>
    static GameObject DealArt()
    {
        DailyDealsProductUI tile = new GameObject("DealTile", typeof(Gfx2DRect)).AddComponent<DailyDealsProductUI>();
        tile.cardItemPrefab = CardPrefab().gameObject;
        return tile.gameObject;
    }

    /// <summary>
    /// A box's art, whose animation events drive its opening.
    /// </summary>
    static GameObject BoxArt(string name)
    {
        BoxAnimationsComponent box = new GameObject(name, typeof(Gfx2DRect)).AddComponent<BoxAnimationsComponent>();
        box.animEvents.Add(new BoxAnimationsComponent.BoxAnimEvent { type = BoxAnimationsComponent.BoxAnimType.OPEN_BOX });
        return box.gameObject;
    }

    /// <summary>
    /// The player's taps on the legal screen while it shows a document: the agree box, then Play.
    /// </summary>
    public static void AgreeLegal()
    {
        LegalManager legal = LegalManager.Instance;
        if (legal != null && legal.eulaAgreeToggle.gameObject.activeInHierarchy)
        {
            if (!legal.eulaAgreeToggle.isOn)
            {
                legal.eulaAgreeToggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            }
            legal.continueButton.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        }
    }

    // ---- helpers ----
    /// <summary>
    /// An object a tap reaches: its input receiver takes clicks and, given a call, hands each to it
    /// through a persistent listener.
    /// </summary>
    internal static Gfx2DInputReceiverGeneric Tappable(Component owner, UnityAction call = null)
    {
        Gfx2DInputReceiverGeneric input = owner.gameObject.AddComponent<Gfx2DInputReceiverGeneric>();
        input.pointerClick = true;
        input.onPointerClick = new UnityEvent();
        if (call != null)
        {
            UnityEventTools.AddPersistentListener(input.onPointerClick, call);
        }
        return input;
    }

    /// <summary>
    /// An element a menu tutorial stage can point the hand at or switch off.
    /// </summary>
    internal static void TutorialTarget(Component element, ActiveTutorialTargetIdEnum id)
    {
        element.gameObject.AddComponent<ActiveTutorialComponent>().activeTutorialTargetId = id;
    }

    /// <summary>
    /// A button of a window: a child rect whose tap calls call.
    /// </summary>
    internal static Gfx2DInputReceiverGeneric TapButton(Component parent, string name, UnityAction call)
    {
        return Tappable(UI<Gfx2DRect>(parent, name), call);
    }

    static T Manager<T>(int priority) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        T manager = go.AddComponent<T>();
        go.AddComponent<ManagerComponent>().priority = priority;
        return manager;
    }

    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A UI element: a child with its rect and the component.
    /// </summary>
    static T UI<T>(Component parent, string name) where T : Component
    {
        Gfx2DRect rect = Child<Gfx2DRect>(parent, name);
        return rect as T ?? rect.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The bar's own rect lays out its two parts.
    /// </summary>
    static UIProgressBar ProgressBar(Component parent)
    {
        UIProgressBar bar = Child<UIProgressBar>(parent, "ProgressBar");
        bar.gameObject.AddComponent<Gfx2DRect>();
        return bar;
    }

    /// <summary>
    /// A list whose items are copies of a template item of the given kind.
    /// </summary>
    static Gfx2DListCtrlLite List<T>(Component parent, string name) where T : Gfx2DListItem
    {
        Gfx2DListCtrlLite list = Child<Gfx2DListCtrlLite>(parent, name);
        list.templateItem = Child<T>(list, "Item");
        list.templateItem.gameObject.AddComponent<Gfx2DRect>();
        return list;
    }

    static AssetBundleCycleImages CycleImages(Component parent)
    {
        AssetBundleCycleImages images = Child<AssetBundleCycleImages>(parent, "CycleImages");
        images.cycleImagesDataAsset = EngineHost.LoadAsset<CycleImagesDataAsset>("Settings/CycleImagesDataAsset");
        return images;
    }

    static RequestManagerPlayer ServerPrefab()
    {
        return Prefab("Server", typeof(RequestManagerPlayer)).GetComponent<RequestManagerPlayer>();
    }

    static GameObject AnalyticsManagerPrefab()
    {
        return Prefab("AnalyticsManager", typeof(AnalyticsManager), typeof(ManagerComponent));
    }

    /// <summary>
    /// A prefab template, built once by the engine stand-in and kept inactive; its copies wake.
    /// </summary>
    static GameObject Prefab(string name, params Type[] components)
    {
        return Prefab(name, () => new GameObject(name, components));
    }

    static GameObject Prefab(string name, Func<GameObject> build)
    {
        string path = "Prefabs/" + name;
        EngineHost.RegisterPrefab(path, build);
        return Resources.Load<GameObject>(path);
    }

    /// <summary>
    /// A UI prefab: its rect and the component, which build wires.
    /// </summary>
    static T Prefab<T>(string name, Action<T> build) where T : Component
    {
        return Prefab(name, () =>
        {
            T component = new GameObject(name, typeof(Gfx2DRect)).AddComponent<T>();
            build(component);
            return component.gameObject;
        }).GetComponent<T>();
    }

    /// <summary>
    /// The popups ErrorHandler loads from Resources where no window system is up (scene 0): a
    /// title, a body and two buttons with their texts, hidden until a button is added; the icon
    /// popup has no icon art.
    /// </summary>
    static GameObject UnityGenericPopupPrefab<T>() where T : UnityGenericPopup
    {
        UnityGenericPopup popup = new GameObject(typeof(T).Name).AddComponent<T>();
        SetField(popup, "titleRef", Child<Text>(popup, "Title"));
        SetField(popup, "bodyRef", Child<Text>(popup, "Body"));
        Button[] buttons = { Child<Button>(popup, "Button1"), Child<Button>(popup, "Button2") };
        SetField(popup, "buttons", buttons);
        SetField(popup, "buttonsText", Array.ConvertAll(buttons, b => Child<Text>(b, "Text")));
        Array.ForEach(buttons, b => b.gameObject.SetActive(false));
        return popup.gameObject;
    }

    /// <summary>
    /// A serialized private field, as the editor sets it.
    /// </summary>
    static void SetField(object target, string field, object value)
    {
        typeof(UnityGenericPopup).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
