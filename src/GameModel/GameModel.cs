/*
 * Holds a lazily created singleton that owns the player data proxy, the analytics manager and the
 * in-app purchase manager. GetInstance creates it on first access and sets the frame rate at that
 * point. Init wires up analytics and in-app purchases once; later calls do nothing.
 */
using GameAnalyticsSDK.Setup;
using UnityEngine;

public class GameModel
{
    private static GameModel instance;

    public PlayerDataProxy playerData;
    public AnalyticManager analytic;
    public InAppManager inApp;

    private bool initialized;

    public static GameModel GetInstance()
    {
        if (instance == null)
        {
            Application.targetFrameRate = 60;
            instance = new GameModel();
        }

        return instance;
    }

    /// <summary>
    /// The constructor is public, and fields are only filled while no instance exists, so a second
    /// object made with new after the singleton is set would have null proxies.
    /// </summary>
    public GameModel()
    {
        if (instance == null)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // setup proxies
            playerData = new PlayerDataProxy();
            analytic = new AnalyticManager();
            inApp = new InAppManager();
        }
    }

    public void Init(GoogleAnalyticsV4 googleAnalytics)
    {
        // The flag makes repeated Init calls harmless, and any GoogleAnalyticsV4 passed to a later
        // call is ignored.
        if (!initialized)
        {
            initialized = true;
            analytic.Init(googleAnalytics);
            inApp.Init();
        }
    }
}
