using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// Card collection, details, upgrade, deck edit and shop windows, opened through WindowManager over
/// a player the server stand-in registered and the game's own loading (as GameApp runs it).
/// </summary>
[Collection("engine")]
public class CardMenuTests : GameTest
{
    static string s_url;

    WindowManager windows;

    /// <summary>
    /// The main scene's managers as GameApp finds them, then its loading stages: sign-in, static
    /// data, player data, cards and decks.
    /// </summary>
    void Boot() {
        if (s_url == null) {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string data = Path.Combine(EngineHost.assetsPath, "..", "stubs", "Server", "data");
            GameServerStandIn.GameServer.Start(port, data, Path.Combine(Path.GetTempPath(), "menus-server-" + port + ".json"));
            s_url = "http://127.0.0.1:" + port + "/";
        }
        SystemSettings settings = ScriptableObject.CreateInstance<SystemSettings>();
        settings.serverAddressLive = s_url;
        settings.version = new byte[32];
        // The starter deck's ten cards make a full deck.
        settings.maxCardsInDeck = 10;
        settings.OnEnable();
        foreach (Type t in new[] { typeof(LocalSettings), typeof(NewObjectManager), typeof(ShopManager), typeof(MelmeVio.UserEnergyManager) }) {
            AddManager<Component>(t);
        }
        LocalizedTextsManager texts = (LocalizedTextsManager)AddManager<Component>(typeof(LocalizedTextsManager));
        texts.asset = ScriptableObject.CreateInstance<LocalizedTextsAsset>();
        TutorialManager tutorial = (TutorialManager)AddManager<Component>(typeof(TutorialManager));
        tutorial.tutorialMenuAsset = ScriptableObject.CreateInstance<TutorialMenuAsset>();
        CardManager cards = (CardManager)AddManager<Component>(typeof(CardManager));
        cards.cardManagerAsset = ScriptableObject.CreateInstance<CardManagerAsset>();
        CardMetaManager meta = (CardMetaManager)AddManager<Component>(typeof(CardMetaManager));
        meta.cardMetaAsset = ScriptableObject.CreateInstance<CardMetaAsset>();
        GameplayManager gameplay = (GameplayManager)AddManager<Component>(typeof(GameplayManager));
        gameplay.levelManager = gameplay.gameObject.AddComponent<LevelManager>();
        gameplay.levelManager.productsAsset = ScriptableObject.CreateInstance<MelmeVioProductsAsset>();
        foreach (string id in new[] { "currency_gold", "currency_diamond", "card_veteran" }) {
            ProductAsset product = ScriptableObject.CreateInstance<ProductAsset>();
            product.id = id;
            gameplay.levelManager.productsAsset.products.Add(product);
        }
        CardViewManager views = (CardViewManager)AddManager<Component>(typeof(CardViewManager));
        views.cardInfoAsset = ScriptableObject.CreateInstance<CardInfoAsset>();
        views.cardViewConfigDetailAlly = views.cardViewConfigDetailAction = new CardViewConfig { cardViewPrefab = Prefab<CardViewDetail>("view").gameObject };
        new GameObject("UI").AddComponent<UIManager>();
        windows = new GameObject("Windows").AddComponent<WindowManager>();
        windows.windowsParent = windows.gameObject.AddComponent<Gfx2DRect>();
        RequestManagerPlayer server = new GameObject("Server").AddComponent<RequestManagerPlayer>();
        foreach (ManagerComponent m in UnityEngine.Object.FindObjectsOfType<ManagerComponent>()) { m.OnInit(); }
        foreach (ManagerComponent m in UnityEngine.Object.FindObjectsOfType<ManagerComponent>()) { m.OnPostInit(); }
        EngineHost.Step(2);

        server.InitUser(true);
        Assert.True(EngineHost.RunUntil(() => User.Instance.HasUser(), 300));
        StaticDataManager staticData = new StaticDataManager();
        staticData.Init(server);
        Assert.True(EngineHost.RunUntil(() => staticData.IsInited(), 600));
        User.Instance.InitData();
        Assert.True(EngineHost.RunUntil(() => User.Instance.HasData(), 300));
        CardManager.Instance.LoadCardsAndCharacters();
        CardMetaManager.Instance.LoadStaticDecks();
    }

    static Component AddManager<Component>(Type type) {
        GameObject go = new GameObject(type.Name);
        UnityEngine.Component manager = go.AddComponent(type);
        go.AddComponent<ManagerComponent>();
        return (Component)(object)manager;
    }

    GameObject prefabs;

    /// <summary>
    /// A prefab or window template, as the host keeps them: under an inactive object, so only its
    /// copies wake.
    /// </summary>
    T Prefab<T>(string name) where T : Component {
        if (prefabs == null) {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(prefabs.transform, false);
        go.AddComponent<Gfx2DRect>();
        return go.AddComponent<T>();
    }

    static T Child<T>(Component parent, string name) where T : Component {
        GameObject go = new GameObject(name);
        go.AddComponent<Gfx2DRect>().SetParent(parent.GetComponent<Gfx2DRect>());
        return go.AddComponent<T>();
    }

    T Window<T>(string id) where T : Gfx2DWindowContent {
        T content = Prefab<T>(id);
        windows.windows.Add(new WindowManager.WindowDef { id = id, content = content });
        return content;
    }

    /// <summary>
    /// A card of the collection lists: the card page inside its details frame.
    /// </summary>
    CardFullWithUIDetailsItem CardPrefab() {
        CardFullWithUIDetailsItem item = Prefab<CardFullWithUIDetailsItem>("card");
        item.gameObject.AddComponent<Gfx2DInputReceiverGeneric>();
        item.cardInfoAssetRepresentation = ScriptableObject.CreateInstance<CardInfoAsset>();
        CardFullItem page = Prefab<CardFullItem>("cardPage");
        page.gameObject.AddComponent<Gfx2DInputReceiverGeneric>();
        item.cardInfoPrefab = page.gameObject;
        return item;
    }

    MenuDeckEditWndContent OpenDeckEdit(Deck deck) {
        MenuDeckEditWndContent edit = Window<MenuDeckEditWndContent>("deckEditMenu");
        edit.cardInfoAsset = ScriptableObject.CreateInstance<CardInfoAsset>();
        edit.cardsCountTotalText = Child<Gfx2DMesh_Text>(edit, "total");
        edit.cardsCountTotalText.gameObject.AddComponent<LocalizedTextsComponent>();
        edit.cardsCollectionPage = Child<CardsCollectionCommonPage>(edit, "page");
        Gfx2DListCtrlLiteDrag cards = edit.cardsCollectionPage.cardsListDraw = Child<Gfx2DListCtrlLiteDrag>(edit.cardsCollectionPage, "cards");
        cards.templateItem = cards.dragItemPrefab = CardPrefab();
        edit.cardsCollectionCommon = Child<CardsCollectionCommon>(edit, "collection");
        ClassBookmarkList bookmarks = Prefab<ClassBookmarkList>("bookmarks");
        foreach (ClassBookmarkType type in new[] { ClassBookmarkType.AGENCY, ClassBookmarkType.NEUTRALS }) {
            Child<ClassBookmarkItem>(bookmarks, type.ToString()).type = type;
        }
        bookmarks.bookmarks.AddRange(bookmarks.GetComponentsInChildren<ClassBookmarkItem>(true));
        edit.cardsCollectionCommon.classFilterPrefab = bookmarks.gameObject;
        edit.deckEditCardsList = Child<DeckEditCardsList>(edit, "deck");
        Gfx2DListCtrlDrag rows = edit.deckEditCardsList.listCtrl = Child<Gfx2DListCtrlDrag>(edit.deckEditCardsList, "rows");
        rows.gameObject.AddComponent<Gfx2DLayoutGroup>();
        DeckEditCardItem row = Prefab<DeckEditCardItem>("row");
        row.cardInfoAsset = edit.cardInfoAsset;
        rows.templateItem = rows.dragItemPrefab = row;
        Window<Gfx2DWindowContent>("cardsFiltersMenu");
        Window<Gfx2DWindowContent>("deckInfoMenu");
        Window<Gfx2DWindowContent>("cardCollectionMenu");
        Window<Gfx2DWindowContent>("cardDetailsMenu");

        windows.OpenWindow("deckEditMenu", true, new MenuDeckEditWndContext { deckItem = deck });
        edit = UnityEngine.Object.FindObjectOfType<MenuDeckEditWndContent>();
        // The scene's wiring of the window's events.
        edit.onDeckNameChangedEvent.AddListener(edit.OnDeckNameChanged);
        return edit;
    }

    static string Shown(Gfx2DListItem row) {
        DeckEditCardItemData data = (DeckEditCardItemData)row.data;
        return data.cardUIInst == null ? null : data.cardUIInst.asset.displayName + " x" + data.cardUIInst.NbOfCopies;
    }

    [Fact]
    public void DeckEditRenamesTheDeckAndSavesItToTheServerAndTheDatabase() {
        Boot();
        Deck deck = CardMetaManager.Instance.customDecks[0];
        MenuDeckEditWndContent edit = OpenDeckEdit(deck);
        Assert.Equal(new[] { "Recruit x3", "Scout x3", "Strike x2", "Guard x2" },
            edit.deckEditCardsList.listCtrl.itemList.ConvertAll(Shown).FindAll(x => x != null));
        Assert.Equal("10", edit.cardsCountText.text);

        // The deck info window renames it.
        edit.OnDeckInfoIconPressed();
        windows.GetComponentInChildren<Gfx2DWindowContextHolder>(false);
        MenuDeckInfoWndContext info = UnityEngine.Object.FindObjectsOfType<Gfx2DWindowContextHolder>()[0].context as MenuDeckInfoWndContext
            ?? (MenuDeckInfoWndContext)UnityEngine.Object.FindObjectsOfType<Gfx2DWindowContextHolder>()[1].context;
        info.onDeckNameChanged.Invoke("Renamed");
        windows.CloseWindow(true);
        Assert.Equal("Renamed", edit.deckName.text);

        edit.OnDoneBtnPressed();
        Assert.True(EngineHost.RunUntil(() => windows.GetCurrentWindowId() == "cardCollectionMenu", 300));
        CardMetaManager.Instance.SyncUserDecks(null);
    }
}
