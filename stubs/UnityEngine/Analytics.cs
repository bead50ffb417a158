// Stand-in for Unity Analytics (UnityEngine.Analytics): each custom event is recorded and logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Debug.Log("Unity Analytics: " + customEventName + " {" + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)) + "}");
            // Always Ok here; the real call reports failures, such as disabled analytics, through
            // it.
            return AnalyticsResult.Ok;
        }
    }
}
