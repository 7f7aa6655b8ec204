using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using MelmeVio;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus as the program runs them: the host's scenes (host/Scenes.cs, its windows and prefabs)
/// up to the first menu, over a player the server stand-in (started once per run) registers.
/// </summary>
public abstract class MenuTest : GameTest
{
    static string s_url;

    protected WindowManager windows;

    protected void Boot() {
        Launch();
        windows.CloseAllWindows();
    }

    /// <summary>
    /// A new player's first run, up to the first window it shows.
    /// </summary>
    protected void Launch() {
        if (s_url == null) {
            s_url = StartServer(ServerData, Path.Combine(Path.GetTempPath(), "menus-server-" + Guid.NewGuid().ToString("N") + ".json"));
        }
        LaunchToFirstWindow(s_url);
        windows = WindowManager.Instance;
    }

    /// <summary>
    /// A player who has won the tutorial battles and claimed today's login reward and the gift, on
    /// a new run of the app, whose first window is the saga menu (or, the first time, its video).
    /// before runs between the runs, on the player's state on the server.
    /// </summary>
    protected void LaunchSagaPlayer(Action<JsonObject> before = null) {
        Launch();
        JsonObject player = ServerPlayer();
        player["wonBattles"] = new JsonArray(1, 2);
        player["giftsOpened"] = new JsonArray(1);
        player["dailyLoginDays"] = 1;
        player["dailyLoginLast"] = DateTime.UtcNow.Date.ToString("yyyy-MM-dd HH:mm:ss");
        before?.Invoke(player);
        EngineHost.Reset(dataPath);
        Launch();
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

    /// <summary>
    /// The player's record in the server stand-in's state: inventory, decks, battles won.
    /// </summary>
    protected static JsonObject ServerPlayer() {
        JsonObject state = (JsonObject)typeof(GameServerStandIn.GameServer).GetField("state", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return (JsonObject)state["players"][User.Instance.GetUserCredentials.id.ToString()];
    }

    /// <summary>
    /// Sets the count of an entity ("cards", "currencies") in the player's server inventory.
    /// </summary>
    protected static void SetServerCount(JsonObject player, string kind, int id, int count) {
        JsonArray entries = (JsonArray)player["inventory"][kind];
        JsonNode entry = System.Linq.Enumerable.FirstOrDefault(entries, e => (int)e["id"] == id);
        if (entry == null) entries.Add(new JsonObject { ["id"] = id, ["count"] = count });
        else entry["count"] = count;
    }

    /// <summary>
    /// A player past the tutorial battles (setup may change its server record; the menu tutorials
    /// done unless told) starts the program again: the saga menu, the windows it opens over it
    /// first closed by the back key.
    /// </summary>
    protected MenuSagaBattlesWndContent SagaMenu(Action<JsonObject> setup = null, bool menuTutorialsDone = true) {
        LaunchSagaPlayer(player => {
            setup?.Invoke(player);
            LocalSettings.SagaIntroMovieShown = true;
            if (menuTutorialsDone) MenuTutorialsDone();
        });
        int calm = 0;
        Assert.True(EngineHost.RunUntil(() => {
            bool saga = windows.GetCurrentWindowId() == "sagaBattlesMenu";
            if (!saga) EngineHost.PressKey(KeyCode.Escape);
            calm = saga ? calm + 1 : 0;
            return calm > 30;
        }, 1000));
        return Top<MenuSagaBattlesWndContent>();
    }

    /// <summary>
    /// The menu tutorials done on this device, as a player who has played them has them.
    /// </summary>
    protected static void MenuTutorialsDone() {
        foreach (TutorialMenuStep step in Enum.GetValues(typeof(TutorialMenuStep))) {
            LevelManager.Instance.SetBoolKey("TutorialMenuStep_" + step, true);
        }
    }

    /// <summary>
    /// The card collection, from the saga menu's bottom bar.
    /// </summary>
    protected MenuCardCollectionWndContent Cards(Action<JsonObject> setup = null) {
        Tap(SagaMenu(setup).m_bottomContainer.transform.Find("MenuCards"));
        Assert.Equal("cardCollectionMenu", windows.GetCurrentWindowId());
        return Top<MenuCardCollectionWndContent>();
    }
}
