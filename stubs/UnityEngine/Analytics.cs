// Stand-in for Unity Analytics: custom events are recorded and printed to stderr.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>Host-facing: every CustomEvent call, in order.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = eventData != null
                ? new Dictionary<string, object>(eventData)
                : new Dictionary<string, object>();
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, copy));
            Console.Error.WriteLine("analytics: " + customEventName + " {"
                + string.Join(", ", copy.Select(kv => kv.Key + "=" + kv.Value)) + "}");
            // This always returns Ok, whereas Unity's CustomEvent can return other results, such
            // as when analytics is disabled.
            return AnalyticsResult.Ok;
        }
    }
}
