// Part of the Unity engine stand-in: scenes, built by the builders the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        public int handle { get { return m_Handle; } }
        public string name { get { Scenes.Entry e = Scenes.EntryOf(m_Handle); return e == null ? (m_Handle == Scenes.DontDestroyHandle ? "DontDestroyOnLoad" : null) : e.name; } }
        public string path { get { Scenes.Entry e = Scenes.EntryOf(m_Handle); return e == null ? "" : e.path; } }
        public bool IsValid() { return m_Handle != 0; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return new Scene { m_Handle = Scenes.s_active }; }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Scenes.Queue(Scenes.Find(sceneBuildIndex), mode, null); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Scenes.Queue(Scenes.Find(sceneName), mode, null); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Scenes.QueueAsync(Scenes.Find(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Scenes.QueueAsync(Scenes.Find(sceneName), mode); }

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) { if (sceneLoaded != null) sceneLoaded(s, mode); }
        internal static void RaiseUnloaded(Scene s) { if (sceneUnloaded != null) sceneUnloaded(s); }
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; }
    }
}

namespace UnityEngine
{
    internal static class Scenes
    {
        internal class Entry { public string name, path; public int index; public Action build; }
        class Pending { public Entry entry; public LoadSceneMode mode; public AsyncOperation op; }

        internal const int DontDestroyHandle = -1;
        internal static readonly List<Entry> s_entries = new List<Entry>();
        internal static readonly Dictionary<int, Entry> s_loaded = new Dictionary<int, Entry>();
        static readonly List<Pending> s_pending = new List<Pending>();
        internal static int s_active;
        static int s_nextHandle, s_loading;
        internal static float s_loadTime;

        internal static void Reset()
        {
            s_entries.Clear(); s_loaded.Clear(); s_pending.Clear();
            s_active = s_loading = 0; s_loadTime = 0f;
            SceneManager.ClearEvents();
        }

        internal static void Register(string name, Action build)
        {
            string n = Path.GetFileNameWithoutExtension(name);
            string path = name.Contains("/") ? name : "Assets/Scenes/" + n + ".unity";
            s_entries.Add(new Entry { name = n, path = path, index = s_entries.Count, build = build });
        }

        internal static int CurrentHandle { get { return s_loading != 0 ? s_loading : s_active; } }
        internal static Entry EntryOf(int handle) { Entry e; return s_loaded.TryGetValue(handle, out e) ? e : null; }
        internal static bool IsLoaded(int handle) { return s_loaded.ContainsKey(handle) || handle == DontDestroyHandle; }
        internal static Scene SceneOf(int handle) { return new Scene { m_Handle = handle }; }

        internal static Entry Find(int index)
        {
            if (index >= 0 && index < s_entries.Count) return s_entries[index];
            Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        // A name, or a path such as AssetBundle.GetAllScenePaths returns: the file name names the scene.
        internal static Entry Find(string nameOrPath)
        {
            string n = Path.GetFileNameWithoutExtension(nameOrPath ?? "");
            Entry e = s_entries.Find(x => string.Equals(x.name, n, StringComparison.OrdinalIgnoreCase));
            if (e == null) Debug.LogError("Scene '" + nameOrPath + "' couldn't be loaded because it has not been added to the build settings");
            return e;
        }

        internal static void Queue(Entry e, LoadSceneMode mode, AsyncOperation op)
        {
            if (e != null) s_pending.Add(new Pending { entry = e, mode = mode, op = op });
        }

        internal static AsyncOperation QueueAsync(Entry e, LoadSceneMode mode)
        {
            if (e == null) return null;
            AsyncOperation op = new AsyncOperation();
            Queue(e, mode, op);
            return op;
        }

        // Unity loads a requested scene at the start of the next frame; an async load waits for allowSceneActivation.
        internal static void ProcessPending()
        {
            foreach (Pending p in s_pending.ToArray())
            {
                // Progress jumps straight to 0.9 here; Unity climbs there during the load and then
                // holds at 0.9 until activation is allowed.
                if (p.op != null && !p.op.allowSceneActivation) { p.op.m_progress = 0.9f; continue; }
                s_pending.Remove(p);
                LoadNow(p.entry, p.mode);
                if (p.op != null) p.op.Complete();
                if (p.mode == LoadSceneMode.Single) break;
            }
        }

        internal static void LoadNow(int index, LoadSceneMode mode) { Entry e = Find(index); if (e != null) LoadNow(e, mode); }

        static void LoadNow(Entry e, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.s_roots.ToArray())
                    if (go.m_scene != DontDestroyHandle) Engine.DestroyNow(go);
                foreach (KeyValuePair<int, Entry> old in new List<KeyValuePair<int, Entry>>(s_loaded))
                {
                    s_loaded.Remove(old.Key);
                    SceneManager.RaiseUnloaded(SceneOf(old.Key));
                }
            }
            int handle = ++s_nextHandle;
            s_loaded[handle] = e;
            if (mode == LoadSceneMode.Single || s_active == 0) s_active = handle;
            s_loadTime = Engine.s_time;
            s_loading = handle;
            Engine.BeginBatch();
            try { e.build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { s_loading = 0; Engine.EndBatch(); }
            SceneManager.RaiseLoaded(SceneOf(handle), mode);
        }
    }
}
