/*
 * Persists a serialisable settings object as JSON under the PlayerPrefs key "SETTINGS", and can
 * also read a bundled default from a Resources text asset. Load returns a new default object when
 * nothing is stored, and Save writes the object and flushes PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

[System.Serializable]
public class GameSettings
{
    public static GameSettings Load()
    {
        GameSettings settings = new GameSettings();
        string json = PlayerPrefs.GetString("SETTINGS", "");
        // A missing key yields the "" default, so the freshly constructed settings are returned
        // instead of being parsed.
        if (json != "")
        {
            settings = JsonUtility.FromJson<GameSettings>(json);
        }

        return settings;
    }

    public void Save()
    {
        string json = JsonUtility.ToJson(this);
        PlayerPrefs.SetString("SETTINGS", json);
        PlayerPrefs.Save();
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }

    public static GameSettings LoadFromFile()
    {
        GameSettings _settings = new GameSettings();
        // Resources.Load returns null when the asset is absent, in which case reading .text
        // throws.
        var json = Resources.Load<TextAsset>("game_settings/settings").text;
        _settings = JsonUtility.FromJson<GameSettings>(json);
        return _settings;
    }

    public void UpdateFromFile(string _file)
    {
    }
}
