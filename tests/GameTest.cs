using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>Each test starts a fresh engine stand-in with its own persistentDataPath.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected GameTest() {
        Directory.CreateDirectory(dataPath);
        EngineHost.Reset(dataPath);
    }

    /// <summary>A manager object as the main scene holds it: the component and its ManagerComponent.</summary>
    protected static T AddManager<T>(string name) where T : Component {
        GameObject go = new GameObject(name);
        T manager = go.AddComponent<T>();
        go.AddComponent<ManagerComponent>();
        return manager;
    }

    /// <summary>The server stand-in's shipped data files.</summary>
    protected static string ServerData { get { return Path.Combine(EngineHost.assetsPath, "..", "stubs", "Server", "data"); } }

    /// <summary>The server stand-in on a free port of this machine; its address.</summary>
    protected static string StartServer(string data, string stateFile) {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        GameServerStandIn.GameServer.Start(port, data, stateFile);
        return "http://127.0.0.1:" + port + "/";
    }

    /// <summary>
    /// A run of the app: the host's scenes from scene 0 to the first window, the player agreeing to
    /// each legal document. The bundle manager's check of its mandatory group runs again, as in a
    /// new process.
    /// </summary>
    protected static void LaunchToFirstWindow(string url) {
        typeof(PELDENOR.AssetBundles.AssetBundlesManager).GetField("nLastTimeChecked", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 0L);
        Scenes.RegisterAll();
        Scenes.Settings.serverAddressLive = url;
        EngineHost.LoadFirstScene();
        Assert.True(EngineHost.RunUntil(() => {
            Scenes.AgreeLegal();
            return WindowManager.Instance != null && WindowManager.Instance.GetCurrentWindowId() != null;
        }, 3000));
    }

    // ---- a person's input on what the scenes hold ----

    /// <summary>
    /// A tap on a shown object: the enabled input receiver it sits in, if the input manager has it,
    /// gets the press, the release and the click at the object's center, as the input manager hands
    /// them on; a UI button or toggle gets its click. Then a frame runs.
    /// </summary>
    protected static void Tap(Component item) {
        Assert.True(item != null && item.gameObject.activeInHierarchy, "nothing shown to tap: " + (item == null ? "null" : item.name));
        // The canvas' input manager hands a tap only to the receivers registered with it (a disabled
        // one, or one a menu tutorial switches off, is not).
        var registered = Gfx2DInputManager.Instance == null ? null : (System.Collections.Generic.List<Gfx2DInputReceiverBase>)typeof(Gfx2DInputManager)
            .GetField("m_receiverList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Gfx2DInputManager.Instance);
        Gfx2DInputReceiverBase[] receivers = item.GetComponentsInParent<Gfx2DInputReceiverBase>();
        Gfx2DInputReceiverBase receiver = Array.Find(receivers, r => r.enabled && (registered == null || registered.Contains(r)));
        Assert.True(receiver != null || receivers.Length == 0, item.name + " takes no input now");
        if (receiver != null) {
            Vector2 at = Center(item);
            Gfx2DInputManager.InputChannel channel = new Gfx2DInputManager.InputChannel { position = at, startPosition = at, lastPosition = at };
            foreach (Gfx2DInputTypeEnum type in new[] { Gfx2DInputTypeEnum.down, Gfx2DInputTypeEnum.up, Gfx2DInputTypeEnum.click }) {
                if (receiver.RegisteredForEvent(type)) receiver.OnReceiveInput(channel, at, type);
            }
        } else {
            item.GetComponentInParent<UnityEngine.EventSystems.IPointerClickHandler>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        }
        EngineHost.Step();
    }

    /// <summary>
    /// A touch on an input receiver: down, one drag, then up where it ends.
    /// </summary>
    protected static void Touch(Gfx2DInputReceiverBase receiver, Vector2 from, Vector2 to) {
        Gfx2DInputManager.InputChannel channel = new Gfx2DInputManager.InputChannel { position = from, startPosition = from };
        receiver.OnReceiveInput(channel, from, Gfx2DInputTypeEnum.down);
        channel.position = to;
        receiver.OnReceiveInput(channel, to, Gfx2DInputTypeEnum.drag);
        receiver.OnReceiveInput(channel, to, Gfx2DInputTypeEnum.up);
    }

    protected static Vector2 Center(Component item) {
        Gfx2DRect rect = item.GetComponent<Gfx2DRect>();
        return rect == null ? Vector2.zero : rect.GetRect().center;
    }

    /// <summary>The device's back key, pressed for one frame.</summary>
    protected static void PressBack() {
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
    }

    public virtual void Dispose() {
        EngineHost.Reset(dataPath);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
