// Stands in for the DeltaDNA analytics SDK (DDNA, GameEvent, ClientInfo, Logger): records events to a file under persistentDataPath, sends nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace DeltaDNA
{
    public static class Logger
    {
        public enum Level { DEBUG = 0, INFO = 1, WARNING = 2, ERROR = 3 }
    }

    public class GameEvent
    {
        public readonly string name;
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public GameEvent(string name) { this.name = name; }

        public GameEvent AddParam(string key, object value)
        {
            parameters[key] = value;
            return this;
        }
    }

    /// <summary>What the SDK tells about the device it runs on.</summary>
    public static class ClientInfo
    {
        /// <summary>
        /// The platform is fixed in this stub; the DeltaDNA SDK reports the platform the game runs
        /// on.
        /// </summary>
        public static string Platform { get { return "PC_CLIENT"; } }
        public static string DeviceType { get { return SystemInfo.deviceModel; } }
        public static string OperatingSystem { get { return Environment.OSVersion.Platform.ToString(); } }
        public static string OperatingSystemVersion { get { return Environment.OSVersion.Version.ToString(); } }
        public static string CountryCode
        {
            get
            {
                string code = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
                return code == "IV" ? null : code; // no region under the invariant culture
            }
        }
    }

    /// <summary>
    /// Each recorded event is appended as one JSON line to persistentDataPath/deltadna_events.log.
    /// A session starts with StartSDK and after the application comes back from a pause; it ends
    /// when the application pauses.
    /// </summary>
    public class DDNA : MonoBehaviour
    {
        static DDNA ms_instance;

        public static DDNA Instance
        {
            get
            {
                if (ms_instance == null)
                {
                    GameObject go = new GameObject("DeltaDNA");
                    DontDestroyOnLoad(go);
                    ms_instance = go.AddComponent<DDNA>();
                }
                return ms_instance;
            }
        }

        public event Action OnNewSession;
        public event Action OnEndSession;

        public string ClientVersion { get; set; }
        public string HashSecret { get; set; }
        public bool HasStarted { get; private set; }
        public string SessionID { get; private set; }
        public Logger.Level LoggingLevel { get; private set; } = Logger.Level.WARNING;

        Func<DateTime> m_timestampFunc = () => DateTime.UtcNow;

        public static string EventsFilePath { get { return Path.Combine(Application.persistentDataPath, "deltadna_events.log"); } }

        public void SetTimestampFunc(Func<DateTime> func) { m_timestampFunc = func; }
        public void SetLoggingLevel(Logger.Level level) { LoggingLevel = level; }

        /// <summary>
        /// envKey, collectURL and engageURL are ignored in this stub, and nothing is sent; the
        /// DeltaDNA SDK uses them to reach its collect and engage services.
        /// </summary>
        public void StartSDK(string envKey, string collectURL, string engageURL)
        {
            HasStarted = true;
            NewSession();
        }

        public void RecordEvent(GameEvent gameEvent)
        {
            // Values other than text, numbers and booleans are recorded as their text.
            var values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> kv in gameEvent.parameters)
                values[kv.Key] = kv.Value == null || kv.Value is string || kv.Value.GetType().IsPrimitive ? kv.Value : kv.Value.ToString();
            var record = new Dictionary<string, object>
            {
                { "eventName", gameEvent.name },
                { "eventTimestamp", m_timestampFunc().ToString("yyyy-MM-dd HH:mm:ss.fff") },
                { "sessionID", SessionID },
                { "eventParams", values },
            };
            string line = JsonConvert.SerializeObject(record);
            if (LoggingLevel == Logger.Level.DEBUG) Debug.Log("[DDSDK] Recording event " + line);
            File.AppendAllText(EventsFilePath, line + "\n");
        }

        void NewSession()
        {
            SessionID = Guid.NewGuid().ToString();
            if (OnNewSession != null) OnNewSession();
        }

        void OnApplicationPause(bool paused)
        {
            if (!HasStarted) return;
            if (paused) { if (OnEndSession != null) OnEndSession(); }
            else NewSession();
        }
    }
}
