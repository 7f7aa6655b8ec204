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
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string data = Path.Combine(EngineHost.assetsPath, "..", "stubs", "Server", "data");
            GameServerStandIn.GameServer.Start(port, data, Path.Combine(Path.GetTempPath(), "services-server-" + port + ".json"));
            s_url = "http://127.0.0.1:" + port + "/";
        }
        return s_url;
    }

    /// <summary>
    /// The settings asset and the server object, as scene 0 makes them.
    /// </summary>
    void Connect(string url = null) {
        SystemSettings settings = ScriptableObject.CreateInstance<SystemSettings>();
        settings.serverAddressLive = url ?? ServerUrl();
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
        templates.SetActive(false);
        foreach (Type type in new[] { typeof(GenericPopup), typeof(GenericIconPopup) }) {
            GameObject template = new GameObject(type.Name, typeof(Gfx2DRect), typeof(MeshRenderer));
            template.transform.SetParent(templates.transform, false);
            string id = type == typeof(GenericPopup) ? "genericPopup" : "genericIconPopup";
            windows.windows.Add(new WindowManager.WindowDef { id = id, content = (Gfx2DWindowContent)template.AddComponent(type) });
        }
    }

    static T Top<T>() where T : GenericPopup {
        return GameObject.Find(WindowManager.Instance.GetCurrentWindowId()).GetComponent<T>();
    }

    static bool Run(Func<bool> done) {
        return EngineHost.RunUntil(done, 600);
    }

    /// <summary>
    /// A new player signed in, then the main scene's managers and GameApp's loading stages:
    /// static data, player data, cards and decks.
    /// </summary>
    StaticDataManager Load() {
        Connect();
        StartWindows();
        server.InitUser(true);
        Assert.True(Run(() => User.Instance.HasUser()));
        new GameObject("Energy").AddComponent<UserEnergyManager>();
        AddManager<CardManager>("Cards").cardManagerAsset = ScriptableObject.CreateInstance<CardManagerAsset>();
        AddManager<CardMetaManager>("Decks").cardMetaAsset = ScriptableObject.CreateInstance<CardMetaAsset>();
        GameplayManager gameplay = AddManager<GameplayManager>("Gameplay");
        gameplay.levelManager = gameplay.gameObject.AddComponent<LevelManager>();
        foreach (ManagerComponent m in UnityEngine.Object.FindObjectsOfType<ManagerComponent>()) { m.OnPostInit(); }
        EngineHost.Step(2);

        StaticDataManager staticData = new StaticDataManager();
        int progress = 0;
        staticData.Init(server, () => progress++);
        Assert.True(Run(() => staticData.IsInited()));
        Assert.False(staticData.HadError());
        Assert.Equal(42, progress);
        User.Instance.InitData();
        Assert.True(Run(() => User.Instance.HasData()));
        CardManager.Instance.LoadCardsAndCharacters();
        CardMetaManager.Instance.LoadStaticDecks();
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
        Assert.DoesNotContain(password, saved);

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
        EngineHost.Step(5);
        Assert.False(server.HasCredentials());
    }

    [Fact]
    public void StaticDataLoadsEveryTableAndSyncsCardsAndTheServerDecksIntoTheDatabase() {
        StaticDataManager staticData = Load();
        Assert.Equal(20, SystemSettings.Instance.EnergyMaxPoints);
        CardAsset card = CardManager.Instance.FindAvailableCard(102);
        Assert.Equal(2, card.level);
        Deck deck = Assert.Single(CardMetaManager.Instance.customDecks);
        Assert.Equal("Starter", deck.deckName);
        Assert.Equal(10, deck.deckCards.Count);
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
            staticData.Init(server);
            Assert.True(Run(() => staticData.IsInited()));
            Assert.True(staticData.HadError());
        } finally {
            GameServerStandIn.GameServer.ErrorCallback = null;
        }
    }
}
