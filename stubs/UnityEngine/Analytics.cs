// Stand-in for Unity Analytics (UnityEngine.Analytics): events are recorded in Analytics.Sent, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> Sent = new List<(string, IDictionary<string, object>)>();
        static Analytics() { Host.Resetting += Sent.Clear; }
        /// <summary>
        /// Always Ok here, whereas Unity Analytics can return other results, such as NotInitialized
        /// or TooManyItems.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Sent.Add((customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }

    public static class AnalyticsEvent
    {
        static AnalyticsResult Level(string ev, string levelName, IDictionary<string, object> eventData)
        {
            var data = new Dictionary<string, object> { ["level_name"] = levelName };
            if (eventData != null) foreach (var kv in eventData) data[kv.Key] = kv.Value;
            return Analytics.CustomEvent(ev, data);
        }
        public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> eventData = null) => Level("level_start", levelName, eventData);
        public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData = null) => Level("level_complete", levelName, eventData);
        public static AnalyticsResult LevelFail(string levelName, IDictionary<string, object> eventData = null) => Level("level_fail", levelName, eventData);
    }
}
