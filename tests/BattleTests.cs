using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MelmeVio.User;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// Battles as the program runs them: the host's scenes up to the first menu (a player the server
/// stand-in registers), then a battle started the way the menus start it, played by the player
/// through the hand's and the cards' input and by the bot through its own moves.
/// </summary>
[Collection("engine")]
public class BattleTests : GameTest
{
    static string s_url;
    readonly List<string> errors = new List<string>();
    readonly ITestOutputHelper output;

    public BattleTests(ITestOutputHelper output_) {
        output = output_;
    }

    public override void Dispose() {
        if (Environment.GetEnvironmentVariable("BATTLE_ERRORS") != null) File.WriteAllLines(Environment.GetEnvironmentVariable("BATTLE_ERRORS"), errors);
        base.Dispose();
    }

    void Boot() {
        if (s_url == null) {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string data = Path.Combine(EngineHost.assetsPath, "..", "stubs", "Server", "data");
            GameServerStandIn.GameServer.Start(port, data, Path.Combine(Path.GetTempPath(), "battle-server-" + port + ".json"));
            s_url = "http://127.0.0.1:" + port + "/";
        }
        Application.logMessageReceived += (text, stack, type) => {
            if (type == LogType.Error || type == LogType.Exception) errors.Add(text + "\n" + stack);
        };
        Scenes.RegisterAll();
        Scenes.Settings.serverAddressLive = s_url;
        EngineHost.LoadFirstScene();
        bool ok = EngineHost.RunUntil(() => {
            Scenes.AgreeLegal();
            return WindowManager.Instance != null && WindowManager.Instance.GetCurrentWindowId() != null;
        }, 3000);
        output.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(ok);
    }

    /// <summary>
    /// A saga battle, started as its confirm window starts it: the static decks of the server.
    /// </summary>
    void StartSagaBattle(int playerDeck, int enemyDeck) {
        if (CardViewManager.Instance.cardInfoAsset == null) CardViewManager.Instance.cardInfoAsset = ScriptableObject.CreateInstance<CardInfoAsset>();
        Scenario saga = new Scenario { id = 2, type = Scenario.Type.ADVENTURE };
        ScenarioBattle battle = new ScenarioBattle { id = 11, scenario = saga, state = ScenarioState.UNLOCKED, playerSelectableDeck = true };
        battle.playerDeck = CardMetaManager.Instance.FindPlayableDeckByStaticId(playerDeck);
        battle.enemyDeck = CardMetaManager.Instance.FindPlayableDeckByStaticId(enemyDeck);
        saga.battles.Add(battle);
        ScenarioManager.Instance.scenarioManagerAsset.Scenarios.Add(saga);
        ScenarioManager.Instance.SelectedBattle = battle;
        LevelManager.Instance.GameType = CardGameType.VSBOT;
        LevelManager.Instance.PlayerHumanDeck = battle.playerDeck;
        LevelManager.Instance.Player2HumanDeck = battle.enemyDeck;
        LevelManager.MakeRequestStartBattle(() => {
            WindowManager.Instance.CloseAllWindows();
            LevelManager.Instance.EnterGame();
        });
        Assert.True(EngineHost.RunUntil(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning(), 300));
    }

    [Fact]
    public void Explore() {
        Boot();
        StartSagaBattle(1, 2);
        EngineHost.Step(3);
        MulliganWidget mw = CardGameLogic.Instance.Player1.Widget.mulligan.GetComponent<MulliganWidget>();
        output.WriteLine("mw " + (mw == null) + " pad " + (mw != null && mw.padCollector == null) + " anim " + (mw != null && mw.bkgAnimator == null) + " settings " + (SystemSettings.Instance == null));
        EngineHost.Step(600);
        output.WriteLine("window " + WindowManager.Instance.GetCurrentWindowId());
        Assert.Empty(errors);
    }
}
