/*
 * Shows rewarded and interstitial ads through the IronSource SDK and reports rewarded outcomes to
 * whoever set OnVideoEnd. Instance finds or creates one object that is kept across scene loads.
 * Start initializes the SDK and subscribes the ad callbacks, which hide the WaitingPanel and, for
 * rewarded video, send completed or failed. An interstitial is shown only after
 * SimpleRewardPressed sets a flag that ShowAd clears, never on the tutorial levels, and normally
 * only after a time gap measured from startAdTime. VideoAD and CloseAd run a local countdown panel
 * that freezes game time while it shows and restores it on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class VideoAdSimulator : MonoBehaviour
{
    /// <summary>
    /// Outcome passed to OnVideoEnd: showing while the countdown runs, completed when it finishes
    /// or a reward arrives, failed when it is closed early or the ad cannot show.
    /// </summary>
    public enum State
    {
        none,
        showing,
        completed,
        failed
    }

    static VideoAdSimulator _instance;

    /// <summary>
    /// Called with the outcome by CloseAd and by the rewarded-video callbacks, and only when a
    /// listener is set.
    /// </summary>
    public Action<State> OnVideoEnd;

    /// <summary>
    /// Length in seconds of the VideoAD countdown; with 2 the label shows "2", then "1", then
    /// "Complete".
    /// </summary>
    [HideInInspector]
    float adTime = 2;

    public GameObject adPanel;
    [HideInInspector]
    public Text timer;
    State currentState;
    /// <summary>
    /// Handle of the running VideoAD coroutine, cleared when it finishes so CloseAd can tell an
    /// interrupted countdown from a finished one.
    /// </summary>
    Coroutine showing;
    /// <summary>
    /// Game time scale saved by VideoAD before it freezes time; CloseAd writes it back.
    /// </summary>
    float timeScale;
    /// <summary>
    /// Set by SimpleRewardPressed and cleared by ShowAd; ShowInterstitial needs it to be true.
    /// </summary>
    bool isSimplePressed;
    /// <summary>
    /// Time.time from which the gap between interstitials is measured; reset by Init and by every
    /// interstitial shown or closed.
    /// </summary>
    float startAdTime;
    /// <summary>
    /// Lets the first interstitial of the session skip the time gap check; cleared once one is
    /// shown.
    /// </summary>
    bool firstInterstitialInSession = true;
    public static VideoAdSimulator Instance
    {
        get
        {
            // Reuses an object already in the scene, otherwise instantiates the VideoAd prefab
            // from Resources; either way the result is cached and marked to survive scene loads.
            if (_instance == null)
            {
                VideoAdSimulator found = FindObjectOfType<VideoAdSimulator>();
                if (found == null)
                {
                    GameObject adPrefab = Instantiate(Resources.Load("Helpers/VideoAd") as GameObject);
                    adPrefab.SetActive(true);
                    found = adPrefab.GetComponent<VideoAdSimulator>();
                }//if not found create and instantiate prefab
                DontDestroyOnLoad(found.gameObject);
                _instance = found;
                return found;
            }
            else
            {
                return _instance;
            }
        }
    }

    internal void Init()
    {
        // Starts the gap timer that ShowInterstitial compares against.
        startAdTime = Time.time;
    }

    IEnumerator VideoAD()
    {
        // Saves the current time scale and stops game time; CloseAd puts the saved value back.
        timeScale = Time.timeScale;
        Time.timeScale = 0;

        adPanel.gameObject.SetActive(true);
        currentState = State.showing;
        float startTime = adTime;
        // oldTime starts one second above the start so the very first frame passes the one-second
        // check and shows the starting number.
        float oldTime = startTime + 1;
        timer.text = "";
        // Counts down in unscaled time because scaled delta time is zero while the game is frozen.
        for (float t = startTime; t > 0; t-= Time.unscaledDeltaTime)
        {
            // Updates the label and plays a tick each time a whole second has passed; with adTime
            // 2, t = 2 shows "2", and t = 0.98 gives 2 - 0.98 >= 1, rounds to 1 and shows "1".
            if(oldTime - t >= 1)
            {
                oldTime = Mathf.RoundToInt(t);
                timer.text = oldTime.ToString();
                AudioControl.GetInstance().PlaySound("ButtonUser_Down");
            }
            yield return null;
        }
        timer.text = "Complete";
        currentState = State.completed;
        // Clearing the handle makes a later CloseAd report completed instead of failed.
        showing = null;
        yield return null;
    }
    public void CloseAd()
    {
        Time.timeScale = timeScale;
        // A handle that is still set means the countdown was cut short, so it is stopped and
        // reported as failed.
        if(showing != null)
        {
            StopCoroutine(showing);
            currentState = State.failed;
        }
        if (OnVideoEnd != null)
        {
            OnVideoEnd(currentState);
        }
        adPanel.gameObject.SetActive(false);
    }
    public void ShowAd()
    {
        int value = 1;
        isSimplePressed = false;
        if (value > 0)
        {
            // Hides the local panel and asks IronSource to play a rewarded video; the result
            // arrives through the rewarded-video callbacks below.
            adPanel.gameObject.SetActive(false);
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            if (currentState == State.showing)
            {
                if (this.OnVideoEnd != null)
                    OnVideoEnd(currentState);
                return;
            }
            showing = StartCoroutine(VideoAD());
        }
        // The waiting panel stays on until a rewarded callback turns it off.
        WaitingPanel.instance.Turn(true);
    }

    void Start()
    {
        // Initializes the SDK, applies the stored ad consent and preloads the first interstitial
        // before the callbacks are subscribed.
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");
        IronSource.Agent.validateIntegration();

        IronSource.Agent.setConsent(Options.data.consent_ads);
        IronSource.Agent.loadInterstitial();
        //Add  Rewarded Video Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;


        //Add Interstitial Events
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }

    void RewardedVideoAdOpenedEvent() { }
    /// <summary>
    /// Closing or ending the rewarded video both hide the waiting panel.
    /// </summary>
    void RewardedVideoAdClosedEvent() {
        Debug.Log("RewardedVideoAdClosedEvent");
        WaitingPanel.instance.Turn(false);
    }
    void RewardedVideoAvailabilityChangedEvent(bool available) { }
    void RewardedVideoAdStartedEvent() { }
    void RewardedVideoAdEndedEvent() {
        Debug.Log("RewardedVideoAdEndedEvent");
        WaitingPanel.instance.Turn(false);
    }
    /// <summary>
    /// The reward grant is the only callback that sends completed.
    /// </summary>
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement) {
        Debug.Log("RewardedVideoAdRewardedEvent");
        if (OnVideoEnd != null)
            OnVideoEnd(State.completed);
    }
    /// <summary>
    /// Reports failed and hides the waiting panel when the rewarded video cannot be shown.
    /// </summary>
    void RewardedVideoAdShowFailedEvent(IronSourceError error) {
        Debug.Log("Ad show fail:" + error.getErrorCode() + " " + error.getDescription());
        if(OnVideoEnd != null)
            OnVideoEnd(State.failed);
        WaitingPanel.instance.Turn(false);
    }
    void InterstitialAdLoadFailedEvent(IronSourceError error) {
        // Requests another interstitial straight away so one can be ready for the next
        // ShowInterstitial.
        IronSource.Agent.loadInterstitial();
        WaitingPanel.instance.Turn(false);
    }
    void InterstitialAdShowSucceededEvent()
    {
        WaitingPanel.instance.Turn(false);
        // Restarts the gap timer as soon as an interstitial shows.
        ResetTimerInterstitial();
    }

    void ResetTimerInterstitial()
    {
        startAdTime = Time.time;
    }

    void InterstitialAdShowFailedEvent(IronSourceError error) { }
    void InterstitialAdClickedEvent() { }
    void InterstitialAdClosedEvent() {
        // Preloads the next interstitial and restarts the gap timer from the moment this one
        // closes.
        IronSource.Agent.loadInterstitial();
        WaitingPanel.instance.Turn(false);
        ResetTimerInterstitial();
    }
    void InterstitialAdReadyEvent() { }
    void InterstitialAdOpenedEvent() { }

    internal void ShowInterstitial()
    {
        adPanel.gameObject.SetActive(false);
        // The panel is hidden even when interstitials are switched off in the options.
        if (!Options.data.showInterstitial)
            return;
        float timeFromLastAd = Time.time - startAdTime;
        MapInfo mapInfo = StageManager.GetInstance().GetCurrentMapInfo();
        // Ready needs both an ad loaded by the SDK and a SimpleRewardPressed call since the last
        // ShowAd.
        bool ready = IronSource.Agent.isInterstitialReady() && isSimplePressed;

        // Levels 1 and 2 of root 0 never get an interstitial; level 3 of root 0 gets one whenever
        // it is ready, ignoring the time gap.
        bool isTutorialLevels = mapInfo.rootIndex == 0 && (mapInfo.trueIndex == 1 || mapInfo.trueIndex == 2);
        bool nextFreeRoam = mapInfo.rootIndex == 0 && mapInfo.trueIndex == 3;
        
        // Example: with timeBetweenInterstitial 60 and the last ad at 100 s, at 130 s the gap is
        // 30, so no ad is shown unless it is the first of the session.
        bool intervalPassed = timeFromLastAd > Consts.Instance.consts.timeBetweenInterstitial;
        if (firstInterstitialInSession)
            intervalPassed = true;
        
        bool showad = false;
        if (isTutorialLevels)
        {
            showad = false;
        }
        else if (nextFreeRoam && ready)
        {
            showad = true;
        }
        else
        {
            showad = ready && intervalPassed;
        }
        
        Debug.Log("Show Interstitial showAd " + showad + " IronSource.Agent.isInterstitialReady(): " + IronSource.Agent.isInterstitialReady() + " isSimplePressed:"+ isSimplePressed);
        Debug.Log("Time from last ad: " + timeFromLastAd);
        if (showad)
        {
            firstInterstitialInSession = false;
            // The timer is reset here and again by the show-succeeded and closed callbacks.
            if (nextFreeRoam)
                ResetTimerInterstitial();
            if (intervalPassed)
                ResetTimerInterstitial();
            WaitingPanel.instance.Turn(true);
            IronSource.Agent.showInterstitial();
            // Logs an analytics event tagged as between levels for each interstitial requested.
            GameModel.GetInstance().analytic.LogCustomEvent("interstitialVideo", new Dictionary<string, object>() {
                { "place","betweenLevels" }
            });
        }
    }

    internal void SimpleRewardPressed()
    {
        isSimplePressed = true;
    }

    /// <summary>
    /// Banners are not shown; both banner methods only log.
    /// </summary>
    internal void HideBanner()
    {
        Debug.Log("HideBanner");
    }

    internal void ShowBanner()
    {
        Debug.Log("ShowBanner");
    }
}
