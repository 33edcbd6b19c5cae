// Stand-in for the Facebook SDK (Facebook.Unity: FB): Init marks it initialized; app events are recorded.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public class AppEvent
        {
            public string Name;
            public float? ValueToSum;
            public Dictionary<string, object> Parameters;
        }

        public static readonly List<AppEvent> LoggedEvents = new List<AppEvent>();

        public static bool IsInitialized { get; private set; }

        static FB() { Host.Resetting += () => { IsInitialized = false; LoggedEvents.Clear(); }; }

        /// <summary>
        /// Marks the SDK initialized and runs onInitComplete at once, inside this call, where the
        /// SDK finishes asynchronously; onHideUnity and authResponse are ignored.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            LoggedEvents.Add(new AppEvent { Name = logEvent, ValueToSum = valueToSum, Parameters = parameters == null ? null : new Dictionary<string, object>(parameters) });
    }
}
