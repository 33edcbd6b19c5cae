// Stand-in for the PlayerPrefsSerializer utility script (global PlayerPrefsSerializer): an object kept as JSON (JsonUtility) in PlayerPrefs under a key.
using System;
using UnityEngine;

public static class PlayerPrefsSerializer
{
    public static void Save<T>(string key, T value)
    {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(value));
        PlayerPrefs.Save();
    }

    // A missing or empty key gives a new T (its defaults), never null.
    public static T Load<T>(string key)
    {
        string json = PlayerPrefs.GetString(key, "");
        if (!string.IsNullOrEmpty(json))
        {
            T value = JsonUtility.FromJson<T>(json);
            if (value != null) return value;
        }
        return Activator.CreateInstance<T>();
    }
}
