using System;
using System.IO;
using UnityEngine;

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

    public virtual void Dispose() {
        EngineHost.Reset(dataPath);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
