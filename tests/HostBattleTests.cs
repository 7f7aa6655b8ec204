/*
 * Starts a saga battle with taps through the saga menu and its confirmation, then checks that the
 * bot plays as the battle's own deck. It then drives the player's side each frame: it continues
 * the mulligan and ends the turn at card input, until a win or lose window shows and the level
 * manager's request is done. Errors and exceptions logged along the way fail the test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles as the host's menus start them, with the scenario asset's own decks.
/// </summary>
[Collection("engine")]
public class HostBattleTests : MenuTest
{
    [Fact]
    public void ASagaBattleFromTheSagaMenuRunsToItsEndWindow() {
        MenuSagaBattlesWndContent saga = SagaMenu();
        List<string> errors = new List<string>();
        // Subscribed before the first tap, so errors from the menus, the battle and the end window
        // all count.
        Application.logMessageReceived += (text, stack, type) => {
            if (type == LogType.Error || type == LogType.Exception) errors.Add(text + "\n" + stack);
        };
        Tap(saga.transform.Find("Battle11"));
        Assert.Equal("sagaConfirmBattleMenu", windows.GetCurrentWindowId());
        Tap(Top<MenuSagaConfirmBattleWndContent>().transform.Find("Play"));
        Assert.True(EngineHost.RunUntil(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning(), 300));
        Assert.Equal(CardGameType.VSBOT, CardGameLogic.Instance.GameType);
        // The bot plays the battle's own deck.
        Assert.Equal("Warlord", ((PlayerLogic)CardGameLogic.Instance.Player2).characters[0].GetDisplayName());

        // The player keeps its opening hand and ends each turn.
        PlayerLogic side = (PlayerLogic)CardGameLogic.Instance.Player1;
        // Keeps the last window id seen, so the exit state check below knows which end window was
        // reached.
        string end = null;
        Assert.True(EngineHost.RunUntil(() => {
            MulliganWidget mulligan = side.Widget.mulligan.GetComponent<MulliganWidget>();
            if (mulligan.gameObject.activeInHierarchy && mulligan.buttonContinue.gameObject.activeInHierarchy) {
                Tap(mulligan.buttonContinue);
            } else if (side.IsCurrent() && side.IsIdle() && side.stateMachineInstance.m_currentState != null
                && side.stateMachineInstance.m_currentState.state.stateName == "SidePlayCardInput") {
                // The end turn tap waits until the side is current, idle and in its card input
                // state.
                Tap(CardGameLogic.Instance.widget.endTurnButton);
            }
            end = windows.GetCurrentWindowId();
            // The request must be done before lastBattleExitState is read below.
            return (end == "winMenu" || end == "loseMenu") && !LevelManager.Instance.RequestInProgress;
        }, 20000));
        // winMenu expects Win; the only other ending, loseMenu, expects Lose.
        Assert.Equal(end == "winMenu" ? LevelManager.ExitGameState.Win : LevelManager.ExitGameState.Lose, ScenarioManager.Instance.lastBattleExitState);
        // Only the first three errors go into the failure message.
        Assert.True(errors.Count == 0, string.Join("\n", errors.Take(3)));
    }
}
