// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK: GameAnalytics, GAProgressionStatus; empty GameAnalyticsSDK.Setup): records initialization and events.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }

    public static class GameAnalytics
    {
        public static bool Initialized { get; private set; }
        public static readonly List<KeyValuePair<GAProgressionStatus, string>> ProgressionEvents = new List<KeyValuePair<GAProgressionStatus, string>>();
        public static readonly List<string> DesignEvents = new List<string>();

        static GameAnalytics() { Host.Resetting += () => { Initialized = false; ProgressionEvents.Clear(); DesignEvents.Clear(); }; }

        /// <summary>
        /// Only sets the flag: no settings or game keys are read and no session starts, as they do
        /// in the SDK.
        /// </summary>
        public static void Initialize() => Initialized = true;

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            ProgressionEvents.Add(new KeyValuePair<GAProgressionStatus, string>(progressionStatus, progression01));

        public static void NewDesignEvent(string eventName) => DesignEvents.Add(eventName);
    }
}

namespace GameAnalyticsSDK.Setup
{
    internal static class NamespacePlaceholder { }
}
