// Part of the Unity engine stand-in: the frame loop, lifecycle messages, coroutines, Time and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host-only API (not Unity's): what the player loop does in Unity. A frame: pending scene loads and finished
    /// web requests, Start of new behaviours, FixedUpdate, Update, Invokes, coroutines, LateUpdate, WaitForEndOfFrame,
    /// then the destroys asked for during the frame.</summary>
    public static class EngineHost
    {
        /// <summary>
        /// The default here is 1/30 s, unlike Unity's 0.02 s. It also sets the length of every
        /// frame, where Unity measures that length instead of fixing it.
        /// </summary>
        public static float fixedDeltaTime = 1f / 30f;
        /// <summary>Application.productName and version (Unity's player settings).</summary>
        public static string productName = "Game", version = "1.0";
        /// <summary>The URLs Application.OpenURL was asked to open.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        static string s_assetsPath;

        public static int frameCount { get { return Engine.s_frame; } }
        public static bool quitRequested { get { return Engine.s_quit; } }

        /// <summary>The folder of the data assets (Assets/); default: the nearest "Assets" folder upward from the current dir.</summary>
        public static string assetsPath
        {
            get
            {
                if (s_assetsPath == null)
                    foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                        for (DirectoryInfo d = new DirectoryInfo(start); d != null && s_assetsPath == null; d = d.Parent)
                            if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) s_assetsPath = Path.Combine(d.FullName, "Assets");
                return s_assetsPath;
            }
            set { s_assetsPath = value; }
        }

        public static void Reset(string persistentDataPath) { Engine.Reset(persistentDataPath); }
        public static void RegisterScene(string name, Action build) { Scenes.Register(name, build); }
        public static void LoadFirstScene() { Scenes.LoadNow(0, SceneManagement.LoadSceneMode.Single); }
        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Engine.Frame();
            return done();
        }
        /// <summary>A key press (the back key is KeyCode.Escape): Input.GetKeyDown and GetKey report it during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.s_pressed.Add(key); }
        /// <summary>Types text on the open on-screen keyboard and presses its Done key; false when no keyboard is open.</summary>
        public static bool TypeOnKeyboard(string text) { return TouchScreenKeyboard.Type(text); }
        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as Unity does when the app loses or regains focus.</summary>
        public static void SendApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
        /// <summary>Loads a data asset from a JSON file, path relative to Assets/.</summary>
        /// <summary>The builder of a prefab the game loads by path (Resources.Load, Resource.Acquire, an asset bundle's asset name).</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { Assets.RegisterPrefab(path, build); }
        public static T LoadAsset<T>(string relativePath) where T : Object { return Assets.Load(relativePath, typeof(T)) as T; }
    }

    public static class Time
    {
        public static float time { get { return Engine.s_time; } }
        public static float deltaTime { get { return Engine.s_delta; } }
        /// <summary>
        /// This is the fixed step (0 before the first frame), not the real frame time Unity
        /// measures. As in Unity, timeScale does not change it.
        /// </summary>
        public static float unscaledDeltaTime { get { return Engine.s_frame == 0 ? 0f : EngineHost.fixedDeltaTime; } }
        /// <summary>
        /// This counts fixed steps, one per frame, not wall-clock seconds as in Unity. It stands
        /// still between frames and reads 1 after 30 frames at the default step.
        /// </summary>
        public static float realtimeSinceStartup { get { return Engine.s_unscaledTime; } }
        public static float timeScale { get { return Engine.s_timeScale; } set { Engine.s_timeScale = value; } }
        public static int frameCount { get { return Engine.s_frame; } }
        public static float fixedDeltaTime { get { return EngineHost.fixedDeltaTime; } set { EngineHost.fixedDeltaTime = value; } }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int s_batchDepth;
        static readonly List<GameObject> s_batch = new List<GameObject>();

        internal static int s_frame;
        internal static float s_time, s_delta, s_unscaledTime, s_timeScale = 1f;
        internal static bool s_quit, s_quitSent;

        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static void Reset(string persistentDataPath)
        {
            foreach (GameObject go in s_roots.ToArray()) DestroyNow(go);
            foreach (ScriptableObject so in s_scriptables.ToArray()) DestroyNow(so);
            s_gameObjects.Clear(); s_roots.Clear(); s_behaviours.Clear(); s_scriptables.Clear();
            s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_batch.Clear(); s_batchDepth = 0;
            s_frame = 0; s_time = s_delta = s_unscaledTime = 0f; s_timeScale = 1f; s_quit = s_quitSent = false;
            Scenes.Reset();
            Input.s_pressed.Clear(); Input.s_down.Clear(); TouchScreenKeyboard.s_open = null;
            Assets.Reset();
            WebRequests.Reset();
            PlayerPrefs.Reset();
            // Each reset seeds Random with 0, so a repeated run gets the same numbers, while Unity
            // starts each launch with a different seed.
            Random.InitState(0);
            Application.Reset(persistentDataPath);
        }

        internal static void Frame()
        {
            // What a driver did between frames (a tap, a key) belongs to the last frame: its destroys end it.
            DestroyDue();
            WebRequests.AwaitInFlight();
            s_frame++;
            // Every frame lasts exactly the fixed step times timeScale, where Unity measures the
            // real frame. At a step of 1/30 and a scale of 0.5, deltaTime is 1/60 and Time.time
            // grows by that much.
            s_delta = EngineHost.fixedDeltaTime * s_timeScale;
            s_time += s_delta;
            s_unscaledTime += EngineHost.fixedDeltaTime;
            Input.s_down.Clear(); Input.s_down.UnionWith(Input.s_pressed); Input.s_pressed.Clear();
            Scenes.ProcessPending();
            WebRequests.CompleteFinished();
            Assets.CompletePending();

            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_started && mb.m_awoken && mb.m_onEnabled && !mb.m_destroyed)
                {
                    mb.m_started = true;
                    IEnumerator e = Call(mb, "Start") as IEnumerator;
                    if (e != null && !mb.m_destroyed) mb.StartCoroutine(e);
                }
            SendToStarted("FixedUpdate"); // one fixed step per frame: the frame's delta is the fixed delta
            SendToStarted("Update");
            foreach (InvokeEntry inv in s_invokes.ToArray())
            {
                if (s_time < inv.at || !s_invokes.Contains(inv)) continue;
                if (inv.repeat >= 0f) inv.at += Math.Max(inv.repeat, 0.0001f); else s_invokes.Remove(inv);
                if (!inv.owner.m_destroyed && inv.owner.isActiveAndEnabled) Call(inv.owner, inv.method);
            }
            RunCoroutines(false);
            SendToStarted("LateUpdate");
            RunCoroutines(true);

            DestroyDue();
            if (s_quit && !s_quitSent) { s_quitSent = true; Broadcast("OnApplicationQuit", null); }
        }

        static void DestroyDue()
        {
            foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
                if (d.Value <= s_time) { s_destroys.Remove(d); DestroyNow(d.Key); }
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed) Call(mb, message);
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_awoken && !mb.m_destroyed && mb.gameObject.activeInHierarchy) Call(mb, message, arg);
        }

        // ---- messages ----
        static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_messages.TryGetValue(type, out byName)) s_messages[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            int args = name == "OnApplicationPause" || name == "OnApplicationFocus" ? 1 : 0;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsAbstract && !mi.ContainsGenericParameters) { m = mi; break; }
            byName[name] = m;
            return m;
        }

        internal static object Call(Object target, string name, object arg = null)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // ---- registration and lifecycle ----
        internal static void Register(GameObject go)
        {
            s_gameObjects.Add(go);
            s_roots.Add(go);
            if (s_batchDepth > 0) s_batch.Add(go);
        }

        internal static void Register(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null) s_behaviours.Add(mb);
        }

        /// <summary>While a batch is open (scene build, Instantiate) Awake/OnEnable wait until it closes, as a scene's fields are all set before Unity wakes it.</summary>
        internal static void BeginBatch() { s_batchDepth++; }
        internal static void EndBatch()
        {
            if (--s_batchDepth > 0) return;
            GameObject[] batch = s_batch.ToArray();
            s_batch.Clear();
            foreach (GameObject go in batch)
                if (!go.m_destroyed && go.activeInHierarchy) WakeTree(go);
        }

        internal static void Wake(Component c)
        {
            if (s_batchDepth > 0) { if (!s_batch.Contains(c.m_gameObject)) s_batch.Add(c.m_gameObject); return; }
            WakeComponent(c);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (s_batchDepth > 0) { if (!s_batch.Contains(go)) s_batch.Add(go); return; }
            WakeTree(go);
        }

        static void WakeTree(GameObject go)
        {
            if (go.m_destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
                if (!c.m_destroyed && go.activeInHierarchy) WakeComponent(c);
            foreach (Transform child in go.m_transform.m_children.ToArray()) WakeTree(child.m_gameObject);
        }

        static void WakeComponent(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                if (c is MonoBehaviour)
                {
                    Serial.FillDefaults(c, c.m_gameObject, c.m_gameObject.m_placeholderDepth);
                    Call(c, "Awake");
                }
            }
            if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
            Behaviour b = c as Behaviour;
            if (!c.m_onEnabled && ((object)b == null || b.m_enabled)) CallOnEnable(c);
        }

        internal static void CallOnEnable(Component c)
        {
            if (c.m_onEnabled) return;
            c.m_onEnabled = true;
            if (c is MonoBehaviour) Call(c, "OnEnable");
        }

        internal static void CallOnDisable(Component c)
        {
            if (!c.m_onEnabled) return;
            c.m_onEnabled = false;
            if (c is MonoBehaviour) Call(c, "OnDisable");
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                CallOnDisable(c);
                if (c is MonoBehaviour) StopCoroutines(co => co.m_owner == c);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray()) DeactivateTree(child.m_gameObject);
        }

        internal static void WakeScriptable(ScriptableObject so)
        {
            so.m_awoken = true;
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, s_time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            ScriptableObject so = obj as ScriptableObject;
            if ((object)go != null)
            {
                DeactivateTree(go);
                Transform p = go.m_transform.m_parent;
                if ((object)p != null) p.m_children.Remove(go.m_transform);
                DestroyTree(go);
            }
            else if ((object)comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                CallOnDisable(comp);
                StopCoroutines(co => co.m_owner == comp);
                if (comp.m_awoken && comp is MonoBehaviour) Call(comp, "OnDestroy");
                comp.m_destroyed = true;
                comp.m_gameObject.m_components.Remove(comp);
                if (comp is MonoBehaviour) s_behaviours.Remove((MonoBehaviour)comp);
            }
            else if ((object)so != null)
            {
                if (so.m_awoken) { Call(so, "OnDisable"); Call(so, "OnDestroy"); }
                so.m_destroyed = true;
                s_scriptables.Remove(so);
                Assets.Forget(so);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                c.m_destroyed = true;
                if (c is MonoBehaviour) { s_behaviours.Remove((MonoBehaviour)c); StopCoroutines(co => co.m_owner == c); }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray()) DestroyTree(child.m_gameObject);
            go.m_destroyed = true;
            s_gameObjects.Remove(go);
            s_roots.Remove(go);
            s_invokes.RemoveAll(i => (object)i.owner.m_gameObject == go);
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, at = s_time + time, repeat = repeat });
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_coroutines.FindAll(match)) StopCoroutine(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && Ready(co, endOfFrame)) Advance(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || s_frame <= co.m_waitFrame) return false;
            if (w is WaitForSeconds) return s_time >= co.m_resumeAt;
            if (w is Coroutine) return ((Coroutine)w).m_done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); StopCoroutine(co); return; }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        StopCoroutine(co);
                        // a coroutine waiting on this one goes on at once, as in Unity
                        foreach (Coroutine w in s_coroutines.FindAll(x => x.m_wait == co)) Advance(w);
                        return;
                    }
                    continue;
                }
                object cur = top.Current;
                IEnumerator nested = cur as IEnumerator;
                if (nested != null) { co.m_stack.Push(nested); continue; }
                if (cur is Coroutine && ((Coroutine)cur).m_done) continue;
                co.m_wait = cur;
                co.m_waitFrame = s_frame;
                WaitForSeconds wfs = cur as WaitForSeconds;
                if (wfs != null) co.m_resumeAt = s_time + wfs.m_Seconds;
                return;
            }
        }
    }
}
