// Stand-in for Unity (UnityEngine.PlayerPrefs): string values kept in playerprefs.json in $UNITY_PREFS_DIR (default: <temp>/bob-snail-prefs), read lazily and written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "bob-snail-prefs");
                return Path.Combine(dir, "playerprefs.json");
            }
        }

        static Dictionary<string, string> Data
        {
            get
            {
                if (data != null) return data;
                string f = FilePath;
                data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : null;
                return data ??= new Dictionary<string, string>();
            }
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each change is written to disk at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        public static void Save()
        {
            string f = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }

        internal static void Reset() => data = null;
    }
}
