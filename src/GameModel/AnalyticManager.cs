/*
 * Records level progress and rewarded-video events and forwards them to Unity Analytics,
 * GameAnalytics, the Facebook SDK and a Google Analytics wrapper. Level events are labelled by
 * GetLevelName and pass through SendEvent, while other events go through LogCustomEvent. Init must
 * run first, because it initialises GameAnalytics and stores the Google wrapper that both senders
 * use. Only the Unity AnalyticsEvent calls in the Log*Level methods run regardless of
 * Options.data.consent_analytic; every other send is gated by that flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using GameAnalyticsSDK;
using Facebook.Unity;

public class AnalyticManager {
    private GoogleAnalyticsV4 googleAnalytics;
    /// <summary>
    /// SendEvent dereferences googleAnalytics without a null check, so a level event logged before
    /// this call throws once consent is on.
    /// </summary>
    internal void Init(GoogleAnalyticsV4 _googleAnalytics)
    {
        GameAnalytics.Initialize();
        googleAnalytics = _googleAnalytics;
    }

    /// <summary>
    /// The AnalyticsEvent call runs before any consent check; the other three services are reached
    /// only through SendEvent's check.
    /// </summary>
    internal void LogStartLevel() {
        AnalyticsEvent.LevelStart(GetLevelName());
        SendEvent(GAProgressionStatus.Start, "fb_level_start", "fb_level", GetLevelName());
    }

    internal void LogFailLevel() {
        AnalyticsEvent.LevelFail(GetLevelName());
        SendEvent(GAProgressionStatus.Fail, "fb_level_fail", "fb_level", GetLevelName());
    }

    internal void LogCompleteLevel() {
        AnalyticsEvent.LevelComplete(GetLevelName());
        SendEvent(GAProgressionStatus.Complete, "fb_level_complete", "fb_level", GetLevelName());
    }

    internal void LogTimesUpVideoAd() {
        LogCustomEvent("rewardedVideo", new Dictionary<string, object> 
            {
                { "place", "TimesUpVideoAd" },
                { "Level",GetLevelName()}
        });
    }

    internal void LogFireFlyRewardedVideo()
    {
        LogCustomEvent("rewardedVideo", new Dictionary<string, object>
            {
                { "place", "FireFly" },
                { "Level",GetLevelName()}
            });
    }

    /// <summary>
    /// The level name goes to GameAnalytics as the progression id, to Facebook under the parameter
    /// key passed in, and to Google as the event label with a value of 0.
    /// </summary>
    private void SendEvent(GAProgressionStatus ga_event, string fb_event, string fb_parametr, string data)
    {
        if (Options.data.consent_analytic)
        {
            GameAnalytics.NewProgressionEvent(ga_event, data);
            var fbParam = new Dictionary<string, object>();
            fbParam[fb_parametr] = data;
            FB.LogAppEvent(fb_event, 0f, fbParam);
            googleAnalytics.LogEvent(fb_event, data, null, 0L);
        }
    }

    internal void LogCustomEvent(string eventName, Dictionary<string, object> data)
    {
        // Builds a flat design-event string. For example, "rewardedVideo" with place=FireFly and
        // Level=Level_3 becomes "rewardedVideo:place:FireFly:Level:Level_3", with firstParam
        // "FireFly" and secondParam "Level_3", taken in dictionary enumeration order.
        string allParams = eventName;
        string firstParam = null;
        string secondParam = null;
        foreach (KeyValuePair<string, object> pair in data)
        {
            allParams = allParams + ":" + pair.Key + ":" + pair.Value;
            if (firstParam == null)
            {
                // A null value throws at ToString here, before anything is sent.
                firstParam = pair.Value.ToString();
            }
            else if (secondParam == null)
            {
                secondParam = pair.Value.ToString();
            }
        }
        // This debug line is written even when consent is off.
        Debug.Log(allParams +" "+ firstParam + " "+ secondParam);
        if (Options.data.consent_analytic)
        {
            Analytics.CustomEvent(eventName, data);
            // Each SDK call has its own try/catch, so a failure in one service does not stop the
            // remaining sends.
            try
            {
                GameAnalytics.NewDesignEvent(allParams);
            }
            catch (Exception e)
            {
                Debug.LogError("Error on GameAnalytics.NewDesignEvent! Message: " + e);
            }
            // Facebook is skipped entirely until its SDK reports it is initialised.
            if (FB.IsInitialized)
            {
                try
                {
                    FB.LogAppEvent(eventName, 0f, data);
                }
                catch (Exception e)
                {
                    Debug.LogError("Error on FB.LogAppEvent! Message: " + e);
                }
            }
            if (googleAnalytics != null)
            {
                googleAnalytics.LogEvent(eventName, firstParam, secondParam, 0L);
            }

        }
    }
  
    /// <summary>
    /// Builds the level label from the current map. For example, rootIndex 0 and trueIndex 5 in
    /// TIME mode give "Level_5_time", while rootIndex 2 and trueIndex 3 in another mode give
    /// "Level_2.3".
    /// </summary>
    internal string GetLevelName() {
        MapInfo mapInfo = StageManager.GetInstance().GetCurrentMapInfo();
        string gameMode = "";
        if (StageManager.GetInstance().GetCurrentMode() == StageManager.GameMode.TIME)
        {
            gameMode = "_time";
        }

        if (mapInfo.rootIndex == 0) {
            return "Level_" + mapInfo.trueIndex+gameMode;
        } else {
            return "Level_" + mapInfo.rootIndex + "." + mapInfo.trueIndex + gameMode;
        }
    }
}
