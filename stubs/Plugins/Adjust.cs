// Stands in for the Adjust SDK (com.adjust.sdk.Adjust, AdjustEvent): records events to a file under persistentDataPath, sends nothing.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;
        public readonly Dictionary<string, string> callbackParameters = new Dictionary<string, string>();

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
    }

    public static class Adjust
    {
        /// <summary>Every event tracked, in order; each is also appended as a line to persistentDataPath/adjust_events.log.</summary>
        public static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            trackedEvents.Add(adjustEvent);
            string line = adjustEvent.eventToken
                + (adjustEvent.revenue.HasValue ? " revenue=" + adjustEvent.revenue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + adjustEvent.currency : "");
            foreach (KeyValuePair<string, string> kv in adjustEvent.callbackParameters) line += " " + kv.Key + "=" + kv.Value;
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "adjust_events.log"), line + "\n");
        }

        /// <summary>There is no advertising id here: the callback gets an empty one.</summary>
        public static void getGoogleAdId(Action<string> onDeviceIdsRead)
        {
            onDeviceIdsRead(string.Empty);
        }
    }
}
