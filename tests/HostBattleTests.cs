using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using MelmeVio.User;
using PELDENOR.AssetBundles;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles as the host's menus start them, with the scenario asset's own decks.
/// </summary>
[Collection("engine")]
public class HostBattleTests : GameTest
{
    readonly List<string> errors = new List<string>();

    /// <summary>
    /// A run of the app on this device: scene 0 up to the first window.
    /// </summary>
    void Launch(string url) {
        EngineHost.Reset(dataPath);
        Application.logMessageReceived += (text, stack, type) => {
            if (type == LogType.Error || type == LogType.Exception) errors.Add(text + "\n" + stack);
        };
        LaunchToFirstWindow(url);
    }

    static T Window<T>(string id) where T : Component {
        return GameObject.Find(id).GetComponent<T>();
    }

    [Fact]
    public void ASagaBattleFromTheSagaMenuRunsToItsEndWindow() {
        string url = StartServer(ServerData, Path.Combine(Path.GetTempPath(), "hostbattle-server-" + System.Guid.NewGuid().ToString("N") + ".json"));
        Launch(url);
        Assert.Equal("tutorialIntroMenu", WindowManager.Instance.GetCurrentWindowId());

        // The player's tutorial battles won on the server; the next run opens the saga menu.
        JsonObject state = (JsonObject)typeof(GameServerStandIn.GameServer).GetField("state", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        JsonNode player = state["players"][User.Instance.GetUserCredentials.id.ToString()];
        player["wonBattles"] = new JsonArray(1, 2);
        player["giftsOpened"] = new JsonArray(1);
        player["dailyLoginDays"] = 1;
        player["dailyLoginLast"] = System.DateTime.UtcNow.Date.ToString("yyyy-MM-dd HH:mm:ss");
        LocalSettings.SagaIntroMovieShown = true;
        Launch(url);
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("sagaBattlesMenu") != null, 100));
        // The menu's popups (starter pack, announcements) closed as they come.
        int calm = 0;
        Assert.True(EngineHost.RunUntil(() => {
            string top = WindowManager.Instance.GetCurrentWindowId();
            if (top != "sagaBattlesMenu") Window<Gfx2DWindowContent>(top).OnKeyBackPressed();
            calm = top == "sagaBattlesMenu" ? calm + 1 : 0;
            return calm > 60;
        }, 1000));
        Window<MenuSagaBattlesWndContent>("sagaBattlesMenu").OnBattlePressed(11);
        Assert.Equal("sagaConfirmBattleMenu", WindowManager.Instance.GetCurrentWindowId());
        Window<MenuSagaConfirmBattleWndContent>("sagaConfirmBattleMenu").OnPlayBattleConfirmed();
        Assert.True(EngineHost.RunUntil(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning(), 300));
        Assert.Equal(CardGameType.VSBOT, CardGameLogic.Instance.GameType);
        // The bot plays the battle's own deck.
        Assert.Equal("Warlord", ((PlayerLogic)CardGameLogic.Instance.Player2).characters[0].GetDisplayName());

        // The player keeps its opening hand and ends each turn.
        PlayerLogic side = (PlayerLogic)CardGameLogic.Instance.Player1;
        string end = null;
        Assert.True(EngineHost.RunUntil(() => {
            MulliganWidget mulligan = side.Widget.mulligan.GetComponent<MulliganWidget>();
            if (mulligan.gameObject.activeInHierarchy && mulligan.buttonContinue.gameObject.activeInHierarchy) {
                Tap(mulligan.buttonContinue);
            } else if (side.IsCurrent() && side.IsIdle() && side.stateMachineInstance.m_currentState != null
                && side.stateMachineInstance.m_currentState.state.stateName == "SidePlayCardInput") {
                Tap(CardGameLogic.Instance.widget.endTurnButton);
            }
            end = WindowManager.Instance.GetCurrentWindowId();
            return (end == "winMenu" || end == "loseMenu") && !LevelManager.Instance.RequestInProgress;
        }, 20000));
        Assert.Equal(end == "winMenu" ? LevelManager.ExitGameState.Win : LevelManager.ExitGameState.Lose, ScenarioManager.Instance.lastBattleExitState);
        Assert.True(errors.Count == 0, string.Join("\n", errors.Take(3)));
    }
}
