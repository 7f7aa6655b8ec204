// Stands in for the Adjust SDK (com.adjust.sdk.Adjust, AdjustEvent): records events to a file under persistentDataPath, sends nothing.
using System;
using System.IO;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
    }

    public static class Adjust
    {
        /// <summary>Each event is appended as a line to persistentDataPath/adjust_events.log.</summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            string line = adjustEvent.eventToken
                + (adjustEvent.revenue.HasValue ? " revenue=" + adjustEvent.revenue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + adjustEvent.currency : "");
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "adjust_events.log"), line + "\n");
        }

        /// <summary>There is no advertising id here: the callback gets an empty one.</summary>
        public static void getGoogleAdId(Action<string> onDeviceIdsRead)
        {
            onDeviceIdsRead(string.Empty);
        }
    }
}
