// Part of the Unity engine stand-in: data assets (JSON files under Assets/), Resources, TextAsset, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Loads data assets. An asset file is a JSON object of the asset's serialized fields (JsonUtility rules),
    /// plus optional "m_Script" (the class name, needed where the caller names a base class) and "m_Name".
    /// A field referring to another asset holds that asset's path relative to Assets/.</summary>
    internal static class Assets
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<KeyValuePair<AsyncOperation, Action>> s_pending = new List<KeyValuePair<AsyncOperation, Action>>();

        internal static void Reset() { s_cache.Clear(); s_pending.Clear(); AssetBundle.s_loaded.Clear(); s_prefabBuilders.Clear(); s_prefabs.Clear(); s_prefabHolder = null; }

        // Prefabs are not written: the host registers a builder for each prefab path the game loads. The template is
        // built once, under an inactive holder kept across scenes, so it never wakes; Instantiate copies it awake.
        static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static GameObject s_prefabHolder;

        static string PrefabKey(string path)
        {
            path = path.Replace('\\', '/').TrimStart('/');
            foreach (string prefix in new[] { "Assets/", "Resources/" })
                if (path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) path = path.Substring(prefix.Length);
            return Path.ChangeExtension(path, null).ToLowerInvariant();
        }

        internal static void RegisterPrefab(string path, Func<GameObject> build) { s_prefabBuilders[PrefabKey(path)] = build; }

        static Object LoadPrefab(string relPath, Type type)
        {
            string key = PrefabKey(relPath);
            if (!s_prefabBuilders.ContainsKey(key))
                key = new List<string>(s_prefabBuilders.Keys).Find(k => Path.GetFileName(k) == Path.GetFileName(key));
            if (key == null) return null;
            GameObject go;
            if (!s_prefabs.TryGetValue(key, out go) || go == null)
            {
                if (s_prefabHolder == null)
                {
                    s_prefabHolder = new GameObject("Prefabs");
                    s_prefabHolder.SetActive(false);
                    Object.DontDestroyOnLoad(s_prefabHolder);
                }
                Engine.BeginBatch();
                try { go = s_prefabBuilders[key](); go.transform.SetParent(s_prefabHolder.transform, false); }
                finally { Engine.EndBatch(); }
                s_prefabs[key] = go;
            }
            if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(go) ? go : null;
        }

        internal static void Forget(Object asset)
        {
            foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(s_cache))
                if ((object)p.Value == asset) s_cache.Remove(p.Key);
        }

        /// <summary>An operation that completes at the start of the next frame.</summary>
        internal static void Later(AsyncOperation op, Action work) { s_pending.Add(new KeyValuePair<AsyncOperation, Action>(op, work)); }
        internal static void CompletePending()
        {
            KeyValuePair<AsyncOperation, Action>[] now = s_pending.ToArray();
            s_pending.Clear();
            foreach (KeyValuePair<AsyncOperation, Action> p in now)
            {
                try { if (p.Value != null) p.Value(); }
                catch (Exception e) { Debug.LogException(e); }
                p.Key.Complete();
            }
        }

        internal static string Resolve(string relPath)
        {
            string root = EngineHost.assetsPath;
            if (root == null || string.IsNullOrEmpty(relPath)) return null;
            relPath = relPath.Replace('\\', '/').TrimStart('/');
            if (relPath.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)) relPath = relPath.Substring(7);
            string full = Path.Combine(root, relPath);
            if (File.Exists(full)) return full;
            if (File.Exists(full + ".json")) return full + ".json";
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string n = Path.GetFileName(full), bare = Path.GetFileNameWithoutExtension(full);
            foreach (string f in Directory.GetFiles(dir))
            {
                string fn = Path.GetFileNameWithoutExtension(f);
                if (!f.EndsWith(".meta") && (string.Equals(fn, n, StringComparison.OrdinalIgnoreCase) || string.Equals(fn, bare, StringComparison.OrdinalIgnoreCase))) return f;
            }
            return null;
        }

        static string Relative(string file)
        {
            return Path.GetRelativePath(EngineHost.assetsPath, file).Replace('\\', '/');
        }

        internal static Object Load(string relPath, Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                Object prefab = LoadPrefab(relPath, type);
                if ((object)prefab != null || type != typeof(Object)) return prefab;
            }
            string file = Resolve(relPath);
            if (file == null) return null;
            bool json = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
            Object cached;
            if (type == typeof(TextAsset) || (type == typeof(Object) && (!json || !File.ReadAllText(file).Contains("\"m_Script\""))))
            {
                if (!s_cache.TryGetValue(file + "|text", out cached))
                {
                    cached = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file), m_assetPath = Relative(file) };
                    s_cache[file + "|text"] = cached;
                }
                return cached;
            }
            if (s_cache.TryGetValue(file, out cached)) return type.IsInstanceOfType(cached) ? cached : null;
            if (json && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))) return LoadScriptable(file, type);
            return Blank(type, file);
        }

        static Object LoadScriptable(string file, Type type)
        {
            JObject jo = JObject.Parse(File.ReadAllText(file));
            Type concrete = type;
            JToken script;
            if (jo.TryGetValue("m_Script", out script))
            {
                Type st = Serial.FindType((string)script);
                if (st != null && type.IsAssignableFrom(st)) concrete = st;
                else Debug.LogError("Asset " + file + ": class '" + script + "' is not a " + type.Name);
            }
            if (concrete.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(concrete))
            {
                Debug.LogError("Asset " + file + " names no concrete ScriptableObject class (m_Script) for " + type.Name);
                return null;
            }
            ScriptableObject so = ScriptableObject.CreateBare(concrete);
            JToken n;
            so.name = jo.TryGetValue("m_Name", out n) ? (string)n : Path.GetFileNameWithoutExtension(file);
            so.m_assetPath = Relative(file);
            s_cache[file] = so;
            Serial.Populate(so, jo);
            Serial.FillDefaults(so, null, 0);
            Engine.WakeScriptable(so);
            return so;
        }

        // Art and other engine objects have no data here: a blank one of the type, named after its file.
        static Object Blank(Type type, string key)
        {
            if (type.IsAbstract || type == typeof(Object)) return null;
            Object o;
            if (s_cache.TryGetValue(key, out o)) return type.IsInstanceOfType(o) ? o : null;
            o = (Object)Serial.NewInstance(type);
            o.name = Path.GetFileNameWithoutExtension(key);
            o.m_assetPath = key;
            s_cache[key] = o;
            return o;
        }

        /// <summary>A reference inside a data asset: the asset at that path; a blank one for missing art; a prefab the host registered, else null.</summary>
        internal static Object LoadReference(string path, Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return LoadPrefab(path, type);
            Object o = Load(path, type);
            if ((object)o == null && !typeof(ScriptableObject).IsAssignableFrom(type)) o = Blank(type, path);
            if ((object)o == null) Debug.LogWarning("Asset not found: " + path + " (" + type.Name + ")");
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset { get { return m_asset; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// Art and other non-data types come back as a blank object of the type, named after the
        /// file and holding none of its content, whereas Unity loads the asset's data; a prefab
        /// path is served by the host's registered builder.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) { return Assets.Load("Resources/" + path, systemTypeInstance); }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The load runs all at once when pending operations are completed at the start of the next
        /// frame, unlike Unity, where a load may take several frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            Assets.Later(r, () => r.m_asset = Load(path, type));
            return r;
        }

        /// <summary>
        /// Only drops the asset from the load cache, so a later Load makes a new object and this
        /// one stays as it is, whereas Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { if ((object)assetToUnload != null) Assets.Forget(assetToUnload); }
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing: the operation just completes at the start of the next frame, unlike
            // Unity, which frees assets that are no longer referenced.
            AsyncOperation op = new AsyncOperation();
            Assets.Later(op, null);
            return op;
        }
    }

    /// <summary>An asset bundle file here is JSON listing what it holds:
    /// {"scenes": ["Assets/Scenes/MainScene.unity"], "assets": ["Assets/Data/Foo.asset"]}.
    /// Its assets load from the data assets under Assets/ by those paths; its scenes by the host's scene builders.</summary>
    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
        string m_file;
        string[] m_scenes = new string[0], m_assets = new string[0];

        public static AssetBundle LoadFromFile(string path) { return Open(path); }
        /// <summary>
        /// These overloads ignore crc and offset, so no checksum is checked and the file is always
        /// read from its start, unlike Unity.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc) { return Open(path); }
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) { return Open(path); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return LoadFromFileAsync(path, 0); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            Assets.Later(r, () => r.m_bundle = Open(path));
            return r;
        }

        static AssetBundle Open(string path)
        {
            string full = Path.GetFullPath(path);
            if (!File.Exists(full)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            if (s_loaded.Exists(b => b.m_file == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            JObject jo;
            try { jo = JObject.Parse(File.ReadAllText(full)); }
            catch (Exception) { Debug.LogError("Failed to read data for the AssetBundle '" + path + "'."); return null; }
            AssetBundle b = new AssetBundle { m_file = full, name = Path.GetFileName(full) };
            if (jo["scenes"] is JArray) b.m_scenes = jo["scenes"].ToObject<string[]>();
            if (jo["assets"] is JArray) b.m_assets = jo["assets"].ToObject<string[]>();
            s_loaded.Add(b);
            return b;
        }

        public string[] GetAllScenePaths() { return (string[])m_scenes.Clone(); }
        public bool Contains(string name) { return Find(name) != null; }

        string Find(string name)
        {
            foreach (string a in m_assets)
                if (string.Equals(a, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(a), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(a), name, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            string a = Find(name);
            return a == null ? null : Assets.LoadReference(a, type);
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            Assets.Later(r, () => r.m_asset = LoadAsset(name, type));
            return r;
        }

        /// <summary>
        /// The flag is ignored and no loaded asset is destroyed; Unity destroys the objects loaded
        /// from the bundle when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(this);
            m_destroyed = true;
        }
    }

    public class AssetBundleRequest : ResourceRequest
    {
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_bundle;
        public AssetBundle assetBundle { get { return m_bundle; } }
    }
}
