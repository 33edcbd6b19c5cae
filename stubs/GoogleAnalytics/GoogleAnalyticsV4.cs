// Stand-in for the Google Analytics V4 Unity plugin (GoogleAnalyticsV4 component): records logged events.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public class Event
    {
        public string Category, Action, Label;
        public long Value;
    }

    public static readonly List<Event> LoggedEvents = new List<Event>();

    static GoogleAnalyticsV4() { Host.Resetting += () => LoggedEvents.Clear(); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        LoggedEvents.Add(new Event { Category = eventCategory, Action = eventAction, Label = eventLabel, Value = value });
}
