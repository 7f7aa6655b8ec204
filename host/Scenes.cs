using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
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
        uiCamera.uiParent = Child<Gfx2DRect>(canvas, "UI");
        WindowManager windows = uiCamera.uiParent.gameObject.AddComponent<WindowManager>();
        windows.windowsParent = uiCamera.uiParent;
        windows.windows = Windows();

        LoadingScreen loading = Child<LoadingScreen>(canvas, "LoadingScreen");
        loading.gameObject.AddComponent<Gfx2DRect>();
        loading.splashScreenUIComponents = Prefab("SplashScreenUI", typeof(Gfx2DRect));
        loading.loadingProgressBar = ProgressBar(loading);
        loading.cycleImages = CycleImages(loading);
        uiCamera.loadingScreen = loading.gameObject;

        UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
        ui.canvas = canvas;
        ui.uiCamera = uiCamera;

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
        Manager<TutorialManager>(51).tutorialAsset = EngineHost.LoadAsset<TutorialAsset>("Tutorial/TutorialAsset");
        Manager<StoryManager>(52);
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
    /// Window ids as the code opens them, each with the content its window shows.
    /// </summary>
    static List<WindowManager.WindowDef> Windows()
    {
        List<WindowManager.WindowDef> list = new List<WindowManager.WindowDef>();
        Func<string, Type, Gfx2DWindowContent> add = (id, content) =>
        {
            WindowManager.WindowDef def = new WindowManager.WindowDef { id = id, content = (Gfx2DWindowContent)Prefab(id, content).GetComponent(content) };
            list.Add(def);
            return def.content;
        };
        add("sagaBattlesMenu", typeof(MenuSagaBattlesWndContent));
        add("sagaIntroVideoMenu", typeof(MenuSagaIntroVideoWndContent));
        add("tutorialIntroMenu", typeof(MenuTutorialIntroWndContent));
        add("sagaConfirmBattleMenu", typeof(MenuSagaConfirmBattleWndContent));
        add("tutorialBattlesMenu", typeof(TutorialBattleWndContent));
        add("phonecallsMenu", typeof(MenuPhonecallsWndContent));
        add("enterNameMenu", typeof(EnterNameWndContent));
        MenuDailyLoginWndContent dailyLogin = (MenuDailyLoginWndContent)add("dailyLoginMenu", typeof(MenuDailyLoginWndContent));
        dailyLogin.dailyLoginItemsList = List<DailyLoginItem>(dailyLogin, "Days");
        add("energyRefillPopup", typeof(MenuEnergyRefillWndContent));
        add("shopMenu", typeof(MenuShopWndContent));
        add("dailyDealsConfirmPopup", typeof(MenuDailyDealsDetailsWndContent));
        add("openBoxMenu", typeof(OpenBoxWndContent));
        add("openRewardsBoxesMenu", typeof(OpenRewardsBoxesWndContent));
        add("cardDetailsMenu", typeof(MenuCardDetailsWndContent));
        add("cardUpgradeMenu", typeof(MenuCardUpgradeWndContent));
        add("cardsFiltersMenu", typeof(MenuCardsFiltersWndContent));
        MenuCardCollectionWndContent collection = (MenuCardCollectionWndContent)add("cardCollectionMenu", typeof(MenuCardCollectionWndContent));
        collection.cardsCollectionPage = Child<CardsCollectionCommonPage>(collection, "Page");
        collection.cardsCollectionPage.cardsListDraw = Child<Gfx2DListCtrlLiteDrag>(collection.cardsCollectionPage, "Cards");
        collection.cardsCollectionPage.cardsListDraw.templateItem = Child<Gfx2DListItem>(collection.cardsCollectionPage.cardsListDraw, "Card");
        collection.cardsCollectionPage.cardsListDraw.templateItem.gameObject.AddComponent<Gfx2DRect>();
        collection.cardsCollectionCommon = Child<CardsCollectionCommon>(collection, "Collection");
        collection.cardsCollectionCommon.classFilterPrefab = Prefab("ClassBookmarks", typeof(Gfx2DRect), typeof(ClassBookmarkList));
        MenuDecksCollectionWndContent decks = (MenuDecksCollectionWndContent)add("decksCollectionMenu", typeof(MenuDecksCollectionWndContent));
        decks.decksList = List<MenuDeckItem>(decks, "Decks");
        MenuDeckSelectWndContent deckSelect = (MenuDeckSelectWndContent)add("deckSelectMenu", typeof(MenuDeckSelectWndContent));
        deckSelect.decksList = List<MenuDeckItem>(deckSelect, "Decks");
        add("deckInfoMenu", typeof(MenuDeckInfoWndContent));
        MenuGachaDetailsWndContent gachaDetails = (MenuGachaDetailsWndContent)add("gachaDetailsPopup", typeof(MenuGachaDetailsWndContent));
        gachaDetails.cardsPerRarityList = List<GachaCardRarityListElem>(gachaDetails, "Rarities");
        ((GachaCardRarityListElem)gachaDetails.cardsPerRarityList.templateItem).colorsForRarity = new List<GachaCardRarityListElem.RarityColorPair>();
        add("goToShopMenu", typeof(MenuGoToShopWndContent));
        add("shopBuyBundleMenu", typeof(MenuShopBuyBundleWndContent));
        // Static texts; back closes it.
        add("aboutMenu", typeof(MenuWindowContent));
        MenuStarterPackWndContent starterPack = (MenuStarterPackWndContent)add("starterPackMenu", typeof(MenuStarterPackWndContent));
        starterPack.onCloseWindow = new UnityEngine.Events.UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(starterPack.onCloseWindow, starterPack.OnKeyBackPressed);
        // The profile's pages (the MenuProfile button's window): the player's avatar.
        MenuProfileTabPageList profile = Child<MenuProfileTabPageList>(add("profileMenu", typeof(MenuWindowContent)), "Pages");
        profile.pages.Add(Child<MenuProfileTabPage>(profile, "Avatar"));
        profile.pages[0].userAvatarHolder = Child<Gfx2DRect>(profile.pages[0], "AvatarHolder").gameObject;
        add("currencyRewardCardDetailsMenu", typeof(MenuCurrencyRewardCardDetailsWndContent));
        add("questCompleted", typeof(QuestCompletedWndContent));
        add("winMenu", typeof(WinMenuWndContent));
        add("battleRewardCardUnlockMenu", typeof(BattleRewardCardUnlockWndContent));
        add("nextLevelUnlocksMenu", typeof(BattleRewardNextCardUnlockWndContent));
        // The popups dim the screen through a renderer on their own object.
        add("genericPopup", typeof(GenericPopup)).gameObject.AddComponent<MeshRenderer>();
        add("genericIconPopup", typeof(GenericIconPopup)).gameObject.AddComponent<MeshRenderer>();
        add("genericAnnouncement", typeof(GenericAnnouncementPopup));
        return list;
    }

    /// <summary>
    /// The player's taps on the legal screen while it shows a document: the agree box, then Play.
    /// </summary>
    public static void AgreeLegal()
    {
        LegalManager legal = LegalManager.Instance;
        if (legal != null && legal.continueButton.gameObject.activeInHierarchy)
        {
            legal.eulaAgreeToggle.isOn = true;
            legal.continueButton.OnPointerClick(null);
        }
    }

    // ---- helpers ----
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
        string path = "Prefabs/" + name;
        EngineHost.RegisterPrefab(path, () => new GameObject(name, components));
        return Resources.Load<GameObject>(path);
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
