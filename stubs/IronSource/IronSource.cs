// Stand-in for the ironSource ads SDK, legacy events API (IronSource, IronSourceIAgent, IronSourceEvents, IronSourceError, IronSourcePlacement): an ad is available and shows over later engine frames; test switches make it unavailable or failing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceError
{
    readonly int code;
    readonly string description;
    public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
    public int getErrorCode() => code;
    public string getDescription() => description;
}

public class IronSourcePlacement
{
    /// <summary>
    /// Every reward here carries these fixed values; the real SDK fills them from the placement's
    /// settings on its servers.
    /// </summary>
    public string PlacementName = "DefaultRewardedVideo", RewardName = "Virtual Item";
    public int RewardAmount = 1;
}

public static class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent, onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdOpenedEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent, onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;

    static IronSourceEvents() { Host.Resetting += Clear; }

    static void Clear()
    {
        onRewardedVideoAvailabilityChangedEvent = null; onRewardedVideoAdOpenedEvent = null; onRewardedVideoAdStartedEvent = null;
        onRewardedVideoAdEndedEvent = null; onRewardedVideoAdClosedEvent = null; onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdShowFailedEvent = null; onInterstitialAdReadyEvent = null; onInterstitialAdOpenedEvent = null;
        onInterstitialAdShowSucceededEvent = null; onInterstitialAdClickedEvent = null; onInterstitialAdClosedEvent = null;
        onInterstitialAdLoadFailedEvent = null; onInterstitialAdShowFailedEvent = null;
    }

    internal static void RewardedAvailability(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void RewardedOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); onRewardedVideoAdStartedEvent?.Invoke(); }
    internal static void RewardedEnded(IronSourcePlacement placement)
    {
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
    internal static void RewardedShowFailed(IronSourceError error) => onRewardedVideoAdShowFailedEvent?.Invoke(error);
    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
    internal static void InterstitialLoadFailed(IronSourceError error) => onInterstitialAdLoadFailedEvent?.Invoke(error);
    internal static void InterstitialOpened() { onInterstitialAdOpenedEvent?.Invoke(); onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void InterstitialClosed() => onInterstitialAdClosedEvent?.Invoke();
    internal static void InterstitialShowFailed(IronSourceError error) => onInterstitialAdShowFailedEvent?.Invoke(error);
}

public class IronSourceIAgent
{
    public string AppKey { get; private set; }
    public bool? Consent { get; private set; }
    bool interstitialReady, showing;

    /// <summary>
    /// Reports availability once, on the next frame, with RewardedVideoAvailable as it stands at
    /// this call. Changing the switch later raises no event, whereas the real SDK reports each
    /// change as ads load and are used.
    /// </summary>
    public void init(string appKey)
    {
        AppKey = appKey;
        IronSource.Calls.Add("init");
        bool available = IronSource.RewardedVideoAvailable;
        IronSource.After(0f, () => IronSourceEvents.RewardedAvailability(available));
    }

    /// <summary>
    /// Only records the call; the real SDK logs an integration report.
    /// </summary>
    public void validateIntegration() => IronSource.Calls.Add("validateIntegration");

    public void setConsent(bool consent)
    {
        // Only stored in Consent and read nowhere here; the real SDK passes it on to the ad
        // networks.
        Consent = consent;
        IronSource.Calls.Add("setConsent");
    }

    public void loadInterstitial()
    {
        IronSource.Calls.Add("loadInterstitial");
        IronSource.After(0f, () =>
        {
            if (IronSource.InterstitialLoadFails) { IronSourceEvents.InterstitialLoadFailed(new IronSourceError(509, "No ads to show")); return; }
            interstitialReady = true;
            IronSourceEvents.InterstitialReady();
        });
    }

    public bool isInterstitialReady() => interstitialReady;

    public void showInterstitial()
    {
        IronSource.Calls.Add("showInterstitial");
        if (!interstitialReady || showing)
        {
            IronSource.After(0f, () => IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        interstitialReady = false;
        showing = true;
        IronSource.After(0f, IronSourceEvents.InterstitialOpened);
        IronSource.After(IronSource.AdSeconds, () => { showing = false; IronSourceEvents.InterstitialClosed(); });
    }

    public void showRewardedVideo()
    {
        IronSource.Calls.Add("showRewardedVideo");
        if (!IronSource.RewardedVideoAvailable || IronSource.RewardedVideoShowFails || showing)
        {
            IronSource.After(0f, () => IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        showing = true;
        IronSource.After(0f, IronSourceEvents.RewardedOpened);
        IronSource.After(IronSource.AdSeconds, () => { showing = false; IronSourceEvents.RewardedEnded(new IronSourcePlacement()); });
    }
}

public static class IronSource
{
    // Test switches (back to these defaults on Host.Reset).
    public static bool RewardedVideoAvailable = true;
    public static bool RewardedVideoShowFails;
    public static bool InterstitialLoadFails;
    // How long a shown ad lasts, in unscaled seconds (the ad's events come on later frames).
    public static float AdSeconds = 1f;

    // Agent calls in order, by method name.
    public static readonly List<string> Calls = new List<string>();

    static IronSourceIAgent agent;
    public static IronSourceIAgent Agent => agent ??= new IronSourceIAgent();

    static readonly List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
    static float clock;

    static IronSource()
    {
        Host.Frame += seconds =>
        {
            clock += seconds;
            var due = scheduled.FindAll(s => s.Key <= clock);
            scheduled.RemoveAll(s => s.Key <= clock);
            foreach (var entry in due) entry.Value();
        };
        Host.Resetting += () =>
        {
            RewardedVideoAvailable = true; RewardedVideoShowFails = false; InterstitialLoadFails = false; AdSeconds = 1f;
            Calls.Clear(); scheduled.Clear(); clock = 0f; agent = null;
        };
    }

    // Runs the action on the first engine frame at least `seconds` from now (never on the current frame).
    internal static void After(float seconds, Action action) => scheduled.Add(new KeyValuePair<float, Action>(clock + Math.Max(seconds, 1e-6f), action));
}
