using System;
using System.Globalization;
using UnityEngine;

// Real-time timers kept in PlayerPrefs (seconds since 1970, UTC), so they run on while the game is closed
public static class TimeManager
{
    private const string HeartTimerKey = "HeartTimer";
    private const string TimerKeyPrefix = "Timer_";

    public static double Now()
    {
        return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    // Seconds left of the period that began at savedTime (0 once it has passed)
    public static double GetRestTime(double savedTime, int periodSeconds)
    {
        // Example: saved at 1000 with a 600 s period, Now 1300 leaves 300, and Now 1700 gives 0.
        return Math.Max(0, savedTime + periodSeconds - Now());
    }

    public static void SaveHeartTimer(double time)
    {
        Save(HeartTimerKey, time);
    }

    public static double LoadHeartTimer()
    {
        return Load(HeartTimerKey);
    }

    public static void SaveTimer(double time, string id)
    {
        Save(TimerKeyPrefix + id, time);
    }

    public static double LoadTimer(string id)
    {
        return Load(TimerKeyPrefix + id);
    }

    private static void Save(string key, double time)
    {
        // Saved as a round-trip string because PlayerPrefs floats are single precision. Invariant
        // culture keeps '.' as the decimal separator.
        PlayerPrefs.SetString(key, time.ToString("R", CultureInfo.InvariantCulture));
    }

    private static double Load(string key)
    {
        double time;
        // Missing or unparsable values read as 0, which GetRestTime treats as long expired.
        return double.TryParse(PlayerPrefs.GetString(key, "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out time) ? time : 0;
    }
}
