// Stand-in for Unity (UnityEngine.Debug): log lines go to the console and to the Application log callback.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Emit(Text(message), LogType.Log);
        public static void LogFormat(string format, params object[] args) => Emit(string.Format(format, args), LogType.Log);
        public static void LogWarning(object message) => Emit(Text(message), LogType.Warning);
        public static void LogError(object message) => Emit(Text(message), LogType.Error);
        public static void LogErrorFormat(string format, params object[] args) => Emit(string.Format(format, args), LogType.Error);
        public static void LogException(Exception exception) => Emit(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        /// <summary>
        /// DrawRay draws nothing in this stub, unlike Unity, which draws the ray in the Scene view
        /// for the given colour.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static string Text(object m) => m == null ? "Null" : m.ToString();

        static void Emit(string message, LogType type, string stackTrace = "")
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
            Console.WriteLine(prefix + message + (stackTrace != "" ? Environment.NewLine + stackTrace : ""));
            Application.Raise(message, stackTrace, type);
        }
    }
}
