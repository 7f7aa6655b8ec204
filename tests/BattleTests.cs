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

    static PlayerLogic Player { get { return (PlayerLogic)CardGameLogic.Instance.Player1; } }
    static PlayerLogic Bot { get { return (PlayerLogic)CardGameLogic.Instance.Player2; } }

    /// <summary>
    /// A touch on an input receiver: down, one drag, then up where it ends.
    /// </summary>
    static void Touch(Gfx2DInputReceiverBase receiver, Vector2 from, Vector2 to) {
        Gfx2DInputManager.InputChannel channel = new Gfx2DInputManager.InputChannel { position = from, startPosition = from };
        receiver.OnReceiveInput(channel, from, Gfx2DInputTypeEnum.down);
        channel.position = to;
        receiver.OnReceiveInput(channel, to, Gfx2DInputTypeEnum.drag);
        receiver.OnReceiveInput(channel, to, Gfx2DInputTypeEnum.up);
    }

    static Vector2 Center(Component item) {
        return item.GetComponent<Gfx2DRect>().GetRect().center;
    }

    static void Press(Component button) {
        button.GetComponent<Gfx2DWindowButton>().OnReceiveInput(new Gfx2DInputManager.InputChannel(), Center(button), Gfx2DInputTypeEnum.click);
    }

    /// <summary>
    /// The player's card dragged from the hand onto the table.
    /// </summary>
    static void PlayFromHand(CardInstance card) {
        CardHandListCtrl hand = Player.Widget.Hand;
        Touch(hand, Center(hand.itemList[Player.hand.Items.IndexOf(card)]), new Vector2(960, 540));
    }

    /// <summary>
    /// The player's ally dragged onto the enemy's hero.
    /// </summary>
    static void Attack(CardInstance ally) {
        Component allyItem = Player.FindCardWidget(ally);
        Touch(allyItem.GetComponent<CardAbility>(), Center(allyItem), Center(Bot.characters.ItemList[0]));
    }

    /// <summary>
    /// Waits for the player's move: its turn, its input state, nothing under way.
    /// </summary>
    static bool PlayersMove() {
        return EngineHost.RunUntil(() => CardGameLogic.Instance.IsBattleFinished() || (Player.IsCurrent() && Player.IsIdle()
            && Player.stateMachineInstance.m_currentState != null && Player.stateMachineInstance.m_currentState.state.stateName == "SidePlayCardInput"
            && Player.CurrentCard == null && !Player.m_bShouldEndTurn && !Player.PlayerActionEventQueue.HasQueueValidElements()), 3000);
    }

    /// <summary>
    /// The player plays what it can, attacks the enemy hero with every ready ally and ends its
    /// turn, until the battle ends.
    /// </summary>
    void PlayToTheEnd() {
        for (int moves = 0; moves < 300 && PlayersMove() && !CardGameLogic.Instance.IsBattleFinished(); moves++) {
            CardInstance card = Player.hand.ValidItems.FirstOrDefault();
            CardInstance ally = Player.ingame.ValidAttackItems.FirstOrDefault();
            if (card != null) PlayFromHand(card);
            else if (ally != null) Attack(ally);
            else Press(CardGameLogic.Instance.widget.endTurnButton);
            EngineHost.Step();
        }
    }

    /// <summary>
    /// The mulligan as the player sees it: once the cards are dealt, the first is marked and the
    /// redraw confirmed.
    /// </summary>
    MulliganWidget Mulligan() {
        MulliganWidget mulligan = Player.Widget.mulligan.GetComponent<MulliganWidget>();
        Assert.True(EngineHost.RunUntil(() => mulligan.mulliganCardItemsList != null && mulligan.mulliganCardItemsList.Count > 0 && mulligan.mulliganCardItemsList.TrueForAll(i => i.mulliganCard.isSelectable), 600));
        mulligan.mulliganCardItemsList[0].mulliganCard.GetComponent<Gfx2DInputReceiverGeneric>().onPointerClick.Invoke();
        Press(mulligan.buttonContinue);
        return mulligan;
    }

    [Fact]
    public void Explore() {
        Boot();
        errors.Clear();
        StartSagaBattle(1, 2);
        Mulligan();
        Assert.True(EngineHost.RunUntil(() => !Player.m_ShowMulligan.Value, 600));
        output.WriteLine("hand " + Player.hand.Count + " bot " + Bot.hand.Count + " first " + CardGameLogic.Instance.IsPlayerFirst());
        PlayToTheEnd();
        output.WriteLine("frame " + EngineHost.frameCount + " finished " + CardGameLogic.Instance.IsBattleFinished() + " turn " + Player.CurrentTurn + " hp " + Player.characters[0].FindAttribute(AttType.HEALTH).Value + " bot " + Bot.characters[0].FindAttribute(AttType.HEALTH).Value);
        output.WriteLine("log " + string.Join(", ", CardGameLogic.Instance.logLines.Select(l => l.text)));
        output.WriteLine("window " + WindowManager.Instance.GetCurrentWindowId());
        Assert.Empty(errors);
    }
}
