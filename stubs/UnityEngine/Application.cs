// Part of the Unity engine stand-in: Application, PlayerPrefs, SystemInfo, Screen, Input, QualitySettings and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin");

        public static string persistentDataPath { get { return s_persistentDataPath; } }
        public static string dataPath { get { return EngineHost.assetsPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.assetsPath ?? ".", "StreamingAssets"); } }
        public static string productName { get { return EngineHost.productName; } }
        public static string version { get { return EngineHost.version; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed at local-area network reachability in this stub, whatever the machine's
        /// connection; Unity reports the device's current network state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// Gives only the player value for the host OS, with any OS other than Windows and macOS
        /// taken as Linux; Unity reports the editor values when running inside the Editor.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.Name == "") return SystemLanguage.English;
                if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                if (c.TwoLetterISOLanguageName == "nb" || c.TwoLetterISOLanguageName == "nn") return SystemLanguage.Norwegian;
                if (c.TwoLetterISOLanguageName == "sr" || c.TwoLetterISOLanguageName == "hr") return SystemLanguage.SerboCroatian;
                while (!c.Parent.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
                SystemLanguage l;
                return Enum.TryParse(c.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Records the URL in EngineHost.openedURLs and logs it but opens nothing, unlike Unity,
        /// which hands the URL to the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.s_quit = true; }
        /// <summary>
        /// Only sets the engine's quit flag and ignores exitCode, whereas Unity's player exits the
        /// process with that code.
        /// </summary>
        public static void Quit(int exitCode) { Engine.s_quit = true; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(condition, stackTrace, type);
        }

        internal static void Reset(string persistentDataPath)
        {
            s_persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            EngineHost.openedURLs.Clear();
            targetFrameRate = -1;
            logMessageReceived = null;
        }
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_file;

        internal static void Reset() { s_values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values != null && file == s_file) return s_values;
                s_file = file;
                s_values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(file)))
                        s_values[p.Key] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
                return s_values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            JObject jo = new JObject();
            foreach (KeyValuePair<string, object> p in Values) jo[p.Key] = new JValue(p.Value);
            Directory.CreateDirectory(Path.GetDirectoryName(s_file));
            File.WriteAllText(s_file, jo.ToString());
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always "PC" in this stub; Unity reports the device's model.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 and never changed; Unity reports the current screen or window
        /// size.
        /// </summary>
        static int s_width = 1920, s_height = 1080;
        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Menu = 319
    }

    /// <summary>
    /// The host has no pointer device: a mouse that never moves or presses, no touches. Keys are
    /// pressed through EngineHost.PressKey: down, and held, for the one frame that follows.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool mousePresent { get { return true; } }
        public static bool multiTouchEnabled { get; set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        /// <summary>
        /// Always false, so no key release is ever reported, whereas Unity returns true in the
        /// frame the key is let go.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
        /// <summary>
        /// These name-based overloads always give false here, even for a key pressed through
        /// EngineHost.PressKey; Unity looks the key up by its name.
        /// </summary>
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(string name) { return false; }
    }

    /// <summary>
    /// The on-screen keyboard: one open at a time, which EngineHost.TypeOnKeyboard types into and
    /// closes with Done.
    /// </summary>
    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }

        internal static TouchScreenKeyboard s_open;

        public string text { get; set; }
        public Status status { get; private set; }
        public bool active { get { return s_open == this; } set { if (!value && s_open == this) { s_open = null; status = Status.LostFocus; } } }

        public static TouchScreenKeyboard Open(string text)
        {
            s_open = new TouchScreenKeyboard { text = text ?? string.Empty, status = Status.Visible };
            return s_open;
        }

        internal static bool Type(string text)
        {
            TouchScreenKeyboard keyboard = s_open;
            if (keyboard == null) return false;
            keyboard.text = text;
            keyboard.status = Status.Done;
            s_open = null;
            return true;
        }
    }

    public static class QualitySettings
    {
        // The project's levels: Unity's six and the game's own three (GameQualityData's Low, Medium, High).
        static readonly string[] s_names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra", "Custom Low", "Custom Medium", "Custom High" };
        static int s_level = 2;
        public static string[] names { get { return (string[])s_names.Clone(); } }
        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Math.Max(0, Math.Min(index, s_names.Length - 1)); }
    }
}
