// Stand-in for Unity (UnityEngine.Application, Screen, Input and their enums): app facts, recorded OpenURL/Quit calls, the log callback; a fixed portrait screen; input values the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback callback;
        static bool inCallback;

        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork; // settable by the host
        public static readonly List<string> OpenedURLs = new List<string>(); // not Unity: what OpenURL was asked to open
        public static int QuitCalls { get; private set; }                      // not Unity: how often Quit was called

        public static void OpenURL(string url) => OpenedURLs.Add(url);
        public static void Quit() => QuitCalls++;
        public static void RegisterLogCallback(LogCallback handler) => callback = handler;

        internal static void Raise(string message, string stackTrace, LogType type)
        {
            if (callback == null || inCallback) return;
            inCallback = true;
            try { callback(message, stackTrace, type); } finally { inCallback = false; }
        }

        internal static void Reset() { targetFrameRate = -1; OpenedURLs.Clear(); QuitCalls = 0; callback = null; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum SystemLanguage { English = 10, Russian = 30, Ukrainian = 37, Belarusian = 2 }

    // Values the host sets: mousePosition, and keys pressed during the next frame (PressKey).
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static void PressKey(KeyCode key) => down.Add(key); // not Unity: GetKeyDown(key) is true until the end of the next frame
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { down.Clear(); mousePosition = Vector3.zero; }
    }
}
