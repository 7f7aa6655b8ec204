using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MelmeVio;
using MelmeVio.Data;
using MelmeVio.Time;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// Sign-in, static data, player data, server errors and energy against the server stand-in,
/// started once per run in-process on a free port; the SystemSettings asset points at it.
/// </summary>
[Collection("engine")]
public class PlayerServerTests : GameTest
{
    static string s_url;

    RequestManagerPlayer server;

    static string ServerUrl() {
        if (s_url == null) {
            // A new GUID in the state file's name keeps this run's server state apart from earlier
            // runs and from the menu tests' server.
            s_url = StartServer(ServerData, Path.Combine(Path.GetTempPath(), "services-server-" + Guid.NewGuid().ToString("N") + ".json"));
        }
        return s_url;
    }

    /// <summary>
    /// The settings asset and the server object, as scene 0 makes them.
    /// </summary>
    void Connect() {
        SystemSettings settings = ScriptableObject.CreateInstance<SystemSettings>();
        settings.serverAddressLive = ServerUrl();
        settings.version = new byte[32];
        settings.OnEnable();
        server = new GameObject("Server").AddComponent<RequestManagerPlayer>();
    }

    /// <summary>
    /// The main scene's window system with the two popups ErrorHandler opens.
    /// </summary>
    static void StartWindows() {
        new GameObject("Story").AddComponent<StoryManager>();
        WindowManager windows = new GameObject("Windows").AddComponent<WindowManager>();
        windows.windowsParent = windows.gameObject.AddComponent<Gfx2DRect>();
        GameObject templates = new GameObject("Templates");
        // The parent is inactive, so the template objects stay hidden; each WindowDef's content
        // refers to a component on one of them.
        templates.SetActive(false);
        foreach (Type type in new[] { typeof(GenericPopup), typeof(GenericIconPopup) }) {
            GameObject template = new GameObject(type.Name, typeof(Gfx2DRect), typeof(MeshRenderer));
            template.transform.SetParent(templates.transform, false);
            // Only two types are in the array, so anything that is not GenericPopup maps to
            // "genericIconPopup".
            string id = type == typeof(GenericPopup) ? "genericPopup" : "genericIconPopup";
            windows.windows.Add(new WindowManager.WindowDef { id = id, content = (Gfx2DWindowContent)template.AddComponent(type) });
        }
    }

    static T Top<T>() where T : GenericPopup {
        // Finds the top window by name, so it relies on the window object being named after its
        // id, as the "genericPopup" check in the error test shows.
        return GameObject.Find(WindowManager.Instance.GetCurrentWindowId()).GetComponent<T>();
    }

    static bool Run(Func<bool> done) {
        // Callers assert the result, so a condition still false at the bound of 600 fails the test
        // instead of hanging it.
        return EngineHost.RunUntil(done, 600);
    }

    /// <summary>
    /// A new player signed in, then the main scene's managers and GameApp's loading stages:
    /// static data, player data, cards and decks, scenario progress.
    /// </summary>
    StaticDataManager Load() {
        Connect();
        StartWindows();
        // True registers a new player; the first test shows that false only signs in from saved
        // credentials.
        server.InitUser(true);
        Assert.True(Run(() => User.Instance.HasUser()));
        new GameObject("Energy").AddComponent<UserEnergyManager>();
        AddManager<CardAbilityManager>("Abilities").cardAbilityManagerAsset = EngineHost.LoadAsset<CardAbilityManagerAsset>("Cards/CardAbilityManagerAsset");
        AddManager<CardManager>("Cards").cardManagerAsset = ScriptableObject.CreateInstance<CardManagerAsset>();
        AddManager<CardMetaManager>("Decks").cardMetaAsset = ScriptableObject.CreateInstance<CardMetaAsset>();
        AddManager<ScenarioManager>("Scenarios").scenarioManagerAsset = EngineHost.LoadAsset<ScenarioManagerAsset>("Scenarios/ScenarioManagerAsset");
        GameplayManager gameplay = AddManager<GameplayManager>("Gameplay");
        gameplay.levelManager = gameplay.gameObject.AddComponent<LevelManager>();
        gameplay.levelManager.productsAsset = ScriptableObject.CreateInstance<MelmeVioProductsAsset>();
        foreach (string id in new[] { "currency_gold", "currency_diamond" }) {
            ProductAsset product = ScriptableObject.CreateInstance<ProductAsset>();
            product.id = id;
            gameplay.levelManager.productsAsset.products.Add(product);
        }
        // OnPostInit is called by hand only after every manager exists, so any manager that looks
        // up another during post-init finds it; Step(2) then lets a couple of frames run.
        foreach (ManagerComponent m in UnityEngine.Object.FindObjectsOfType<ManagerComponent>()) { m.OnPostInit(); }
        EngineHost.Step(2);

        StaticDataManager staticData = new StaticDataManager();
        int progress = 0;
        // The callback counts progress reports; the assert below expects exactly 42 for a full
        // load.
        staticData.Init(server, () => progress++);
        Assert.True(Run(() => staticData.IsInited()));
        Assert.False(staticData.HadError());
        Assert.Equal(42, progress);
        // Order matters: player data follows static data, decks follow cards, and scenarios are
        // loaded only after battle progress has downloaded.
        User.Instance.InitData();
        Assert.True(Run(() => User.Instance.HasData()));
        CardManager.Instance.LoadCardsAndCharacters();
        CardMetaManager.Instance.LoadStaticDecks();
        User.Instance.GetUserProgressFromServer();
        Assert.True(Run(() => User.Instance.HasBattleProgressDownload));
        ScenarioManager.Instance.LoadScenarios();
        return staticData;
    }

    [Fact]
    public void ANewPlayerRegistersAndTheSavedCredentialsSignItInOnTheNextStart() {
        Connect();
        server.InitUser(true);
        Assert.False(server.HasCredentials());
        Assert.True(Run(() => User.Instance.HasUser()));
        Assert.True(server.HasCredentials());
        int id = server.id;
        string saved = File.ReadAllText(Path.Combine(dataPath, "credentials.txt"));
        string password = server.password;
        // The saved file must not contain the password in plain text.
        Assert.DoesNotContain(password, saved);

        // Reset keeps dataPath, so credentials.txt is still there for the second start.
        EngineHost.Reset(dataPath);
        Connect();
        server.InitUser(false);
        Assert.True(server.HasCredentials());
        Assert.Equal(id, server.id);
        Assert.Equal(password, server.password);

        // Without saved credentials and without registering, nobody is signed in.
        File.Delete(Path.Combine(dataPath, "credentials.txt"));
        EngineHost.Reset(dataPath);
        Connect();
        server.InitUser(false);
        // Five steps give a sign-in the chance to happen; none may.
        EngineHost.Step(5);
        Assert.False(server.HasCredentials());
    }

    [Fact]
    public void StaticDataLoadsEveryTableAndSyncsCardsAndTheServerDecksIntoTheDatabase() {
        StaticDataManager staticData = Load();
        // The energy cap of 20 comes from the downloaded static data, and the energy tests rely on
        // it.
        Assert.Equal(20, SystemSettings.Instance.EnergyMaxPoints);
        CardAsset card = CardManager.Instance.FindAvailableCard(102);
        Assert.Equal(1, card.level);
        Deck deck = Assert.Single(CardMetaManager.Instance.customDecks);
        Assert.Equal("Starter", deck.deckName);
        Assert.Equal(10, deck.deckCards.Count);
        Assert.Same(CardManager.Instance.FindAvailableCharacter(201), deck.GetDeckCharacter());
        Assert.Contains(deck, CardMetaManager.Instance.allGameDecks);

        // On the next start the decks come from the database, linked to their server decks.
        EngineHost.Reset(dataPath);
        Load();
        deck = Assert.Single(CardMetaManager.Instance.customDecks);
        Assert.Equal(10, deck.deckCards.Count);

        // A table that fails to download still finishes, with the error noted.
        GameServerStandIn.GameServer.ErrorCallback = "maintenance";
        try {
            staticData = new StaticDataManager();
            // Init is called without a progress callback here, unlike in Load.
            staticData.Init(server);
            Assert.True(Run(() => staticData.IsInited()));
            Assert.True(staticData.HadError());
        } finally {
            GameServerStandIn.GameServer.ErrorCallback = null;
        }
    }

    [Serializable]
    public class TutorialSetting
    {
        public int step;
    }

    [Fact]
    public void PlayerDataBringsTheInventoryDefaultDeckGiftsSettingsAndScenarioProgress() {
        Load();
        Inventory inventory = User.Instance.GetInventory;
        Assert.Equal(500, inventory.currency_inventory.GetEntityAmount(5));
        Assert.Equal(3, inventory.GetCardCnt(CardManager.Instance.FindAvailableCard(101)));
        Assert.Same(CardMetaManager.Instance.customDecks[0], User.Instance.GetDefaultDeck());
        // The first call returns gift 1 and the next returns null, so the current gift is handed
        // out only once.
        Assert.Equal(1, User.Instance.GetCurrentGifts().id);
        Assert.Null(User.Instance.GetCurrentGifts());
        bool saved = false;
        // The callback runs once the server has stored the setting; the later reload shows it came
        // back from the server and not from a local copy.
        User.Instance.GetUserGameSettings.PutWithKey("tutorial", new TutorialSetting { step = 3 }, () => saved = true);
        Assert.True(Run(() => saved));

        // Only the first battle of a scenario is open until it is won.
        Scenario tutorial = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.TUTORIAL);
        Assert.Equal(ScenarioState.UNLOCKED, tutorial.state);
        Assert.Equal(ScenarioState.UNLOCKED, tutorial.battles[0].state);
        Assert.Equal(ScenarioState.LOCKED, tutorial.battles[1].state);

        // The settings are the server's: they come back on the next start.
        EngineHost.Reset(dataPath);
        Load();
        Assert.Equal(3, User.Instance.GetUserGameSettings.GetWithKey<TutorialSetting>("tutorial").step);
    }

    [Fact]
    public void ServerErrorsAndALostConnectionOpenTheirPopupsWhoseButtonsActOnTheApp() {
        Connect();
        StartWindows();
        server.InitUser(true);
        Assert.True(Run(() => User.Instance.HasUser()));
        bool failed = false;
        GameServerStandIn.GameServer.ErrorCallback = "forceUpdate";
        try {
            User.Instance.GetUserDataFromServer(null, () => failed = true);
            Assert.True(Run(() => failed));
            Assert.True(ErrorHandler.isForceUpdateNeeded);
        } finally {
            GameServerStandIn.GameServer.ErrorCallback = null;
            // Also cleared in finally, because the flag is static and would carry into later
            // tests.
            ErrorHandler.isForceUpdateNeeded = false;
        }
        GenericPopup update = Top<GenericPopup>();
        Assert.Equal("genericPopup", WindowManager.Instance.GetCurrentWindowId());
        Assert.Equal("The server is not available: forceUpdate", update.popupText.text);
        // The right button of the force-update popup must open the Android store URL.
        update.btnRight.onClick.Invoke();
        Assert.Contains(SystemSettings.Instance.URLAndroidOpenStore, EngineHost.openedURLs);

        // The server out of reach: the connection popup restarts the game from scene 0.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        SystemSettings.Instance.serverAddressLive = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
        closed.Stop();
        failed = false;
        User.Instance.GetUserDataFromServer(null, () => failed = true);
        Assert.True(Run(() => failed));
        GenericIconPopup lost = Top<GenericIconPopup>();
        Assert.Equal("ERROR", lost.titleRef.text);
        Assert.Equal("Restart App", lost.btnRight.text.text);
        EngineHost.RegisterScene("EULAPreload", () => new GameObject("Restarted"));
        EngineHost.RegisterScene(ScenePivot.sceneName, () => new GameObject("Pivot", typeof(ScenePivot)));
        lost.btnRight.onClick.Invoke();
        Assert.True(Run(() => GameObject.Find("Restarted") != null));
        // After the restart no RequestManagerPlayer instance remains.
        Assert.Null(RequestManagerPlayer.Instance);
    }

    [Fact]
    public void EnergyFollowsTheServerDatesAndARefillPaidWithDiamondsFillsTheBar() {
        Load();
        bool started = false;
        // Starting battle 11 spends 5 of the 20 points, which is why the next start reads 15.
        RequestStartBattle battle = new RequestStartBattle(server);
        battle.Init(RequestBase.MethodEnum.put, 11);
        battle.SetCallbacks(r => started = true);
        server.MakeRequest(battle);
        Assert.True(Run(() => started));

        // The next start reads the bar from the server: the battle's 5 points refill in 5 minutes.
        EngineHost.Reset(dataPath);
        Load();
        UserEnergyManager energy = UserEnergyManager.Instance;
        Assert.True(Run(() => !energy.HasFullEnergy));
        Assert.Equal(15, energy.GetEnergy);
        // Five points in at most 300 seconds means about 60 seconds per point; the lower bound of
        // 290 leaves room for time passing during the test.
        Assert.InRange(energy.GetTimeToFullEnergy.TotalSeconds, 290, 300);

        bool refilled = false;
        energy.RequestRefillEnergy(() => refilled = true);
        Assert.True(Run(() => refilled));
        Assert.Equal(20, energy.GetEnergy);
        // Currency 8 is the one charged for the refill; 9 is what the player has left afterwards.
        Assert.Equal(9, User.Instance.GetInventory.currency_inventory.GetEntityAmount(8));
    }

    [Fact]
    public void EnergyPointsCountEachStartedIntervalAndAnUnlimitedPassKeepsTheBarFull() {
        Load();
        UserEnergyManager energy = UserEnergyManager.Instance;
        // Full in 250.5 s with 60-second points: 4 whole minutes plus one started interval are
        // missing, so 20 - 5 = 15, and the next point comes in 250.5 - 240 = 10.5 s, truncated to
        // 10.
        energy.DateForMaxEnergy = ServerTime.Instance.GetDateInFuture(TimeSpan.FromSeconds(250.5));
        Assert.Equal(20 - 4 - 1, energy.GetEnergy);
        Assert.Equal(10, (int)energy.GetTimeToNextEnergyPoint.TotalSeconds);

        // 26 hours ahead, so once some time has passed the remaining time reads 25:59:ss, and the
        // bar reports the full 20 while the pass lasts.
        energy.SetUnlimitedUntilDate(ServerTime.Instance.GetDateInFuture(TimeSpan.FromHours(26)).ToString("yyyy-MM-dd HH:mm:ss"));
        Assert.True(energy.UnlimitedUntilDate > DateTime.UtcNow);
        Assert.True(energy.HasUnlimitedEnergy);
        Assert.Equal(20, energy.GetEnergy);
        Assert.StartsWith("25:59:", energy.GetUnlimitedEnergyTimeLeft());
    }
}
