using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MelmeVio;
using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// The main scene as the menus need it: a player the server stand-in (started once per run)
/// registers, the managers GameApp finds, then its loading stages (sign-in, static data, player
/// data, cards and decks). Window contents are templates each test registers under their ids.
/// </summary>
public abstract class MenuTest : GameTest
{
    static string s_url;

    protected WindowManager windows;
    GameObject prefabs;

    /// <param name="productIds">the ProductAssets the products asset holds (server clientIds)</param>
    protected void Boot(params string[] productIds) {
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
        settings.OnEnable();
        AddManager<LocalSettings>("LocalSettings");
        AddManager<UserEnergyManager>("Energy");
        AddManager<LocalizedTextsManager>("Texts").asset = ScriptableObject.CreateInstance<LocalizedTextsAsset>();
        AddManager<TutorialManager>("Tutorial").tutorialMenuAsset = ScriptableObject.CreateInstance<TutorialMenuAsset>();
        AddManager<CardManager>("Cards").cardManagerAsset = ScriptableObject.CreateInstance<CardManagerAsset>();
        AddManager<CardMetaManager>("Decks").cardMetaAsset = ScriptableObject.CreateInstance<CardMetaAsset>();
        AddManager<CardViewManager>("Views").cardInfoAsset = ScriptableObject.CreateInstance<CardInfoAsset>();
        AddManager<ScenarioManager>("Scenarios").scenarioManagerAsset = ScriptableObject.CreateInstance<ScenarioManagerAsset>();
        AddManager<QuestsManager>("Quests");
        AddManager<UnlockManager>("Unlocks");
        AddManager<GenericAnnouncementManager>("Announcements");
        GameplayManager gameplay = AddManager<GameplayManager>("Gameplay");
        gameplay.levelManager = gameplay.gameObject.AddComponent<LevelManager>();
        gameplay.levelManager.productsAsset = ScriptableObject.CreateInstance<MelmeVioProductsAsset>();
        foreach (string id in productIds) {
            ProductAsset product = ScriptableObject.CreateInstance<ProductAsset>();
            product.id = id;
            gameplay.levelManager.productsAsset.products.Add(product);
        }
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

    /// <summary>
    /// A prefab or window template, as the host keeps them: under an inactive object, so only its
    /// copies wake.
    /// </summary>
    protected T Prefab<T>(string name) where T : Component {
        if (prefabs == null) {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(prefabs.transform, false);
        go.AddComponent<Gfx2DRect>();
        return go.AddComponent<T>();
    }

    protected static T Child<T>(Component parent, string name) where T : Component {
        GameObject go = new GameObject(name);
        go.AddComponent<Gfx2DRect>().SetParent(parent.GetComponent<Gfx2DRect>());
        return go.AddComponent<T>();
    }

    protected T Window<T>(string id) where T : Gfx2DWindowContent {
        T content = Prefab<T>(id);
        windows.windows.Add(new WindowManager.WindowDef { id = id, content = content });
        return content;
    }

    /// <summary>
    /// The content of the window on top.
    /// </summary>
    protected static T Top<T>() where T : Gfx2DWindowContent {
        return GameObject.Find(WindowManager.Instance.GetCurrentWindowId()).GetComponent<T>();
    }

    protected static int Currency(int serverId) {
        return User.Instance.GetInventory.currency_inventory.GetEntityAmount(serverId);
    }

    /// <summary>
    /// The game's statics a menu flow may leave set: the tutorials' block and the bundle manager.
    /// </summary>
    public override void Dispose() {
        TutorialManager.canActivateTutorial = true;
        PELDENOR.AssetBundles.AssetBundlesManager.Instance = null;
        base.Dispose();
    }

    protected static bool Run(Func<bool> done) {
        return EngineHost.RunUntil(done, 600);
    }
}
