// Stand-in for Unity Analytics (UnityEngine.Analytics): CustomEvent records each event and its data and logs it.
// Host side: Analytics.Events is the list of recorded events in order (Key = event name, Value = a copy of its data);
// clear it with Analytics.Events.Clear().
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Every custom event sent, in order (host-readable).</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            Events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));

            var parts = new List<string>();
            foreach (var kv in data) parts.Add(kv.Key + "=" + kv.Value);
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + string.Join(", ", parts) + "}");
        }
    }
}
