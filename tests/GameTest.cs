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

    public virtual void Dispose() {
        EngineHost.Reset(dataPath);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
