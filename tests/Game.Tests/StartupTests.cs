/*
 * Exercises start-up and scene flow: boot of the analytics, ads and push SDKs, the loading
 * curtains, the overlay, the main menu and its buttons, interstitial timing, consent-gated
 * analytics, level sounds, settings storage, developer mode and the log console. Boot is shared by
 * the ad and analytics tests, because VideoAdSimulator and the analytic object exist only after
 * InitGame has run. The SDK classes keep static records of calls, events, played sounds and muted
 * buses, and the assertions read those records. Private game methods are reached through Call,
 * which looks them up by name.
 */
using System.Collections.Generic;
using System.Reflection;
using DarkTonic.MasterAudio;
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartupTests : Scene
{
    /// <summary>
    /// InitGame receives its GoogleAnalyticsV4 through a serialized field, and two frames let its
    /// start-up run.
    /// </summary>
    static GoogleAnalyticsV4 Boot()
    {
        var ga = Make("GAv4", null, typeof(GoogleAnalyticsV4)).GetComponent<GoogleAnalyticsV4>();
        Add<InitGame>(Make("InitGame"), ("googleAnalytics", ga));
        Frames(2);
        return ga;
    }

    [Fact]
    public void Boot_starts_the_model_analytics_facebook_ads_and_push()
    {
        Boot();
        // Boot should set 60 fps, create player data, initialise the analytics, Facebook and push
        // SDKs, spawn a VideoAdSimulator and make the ad SDK calls in exactly this order.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.NotNull(GameModel.GetInstance().playerData);
        Assert.True(GameAnalytics.Initialized);
        Assert.True(FB.IsInitialized);
        Assert.Equal("YOUR_ONESIGNAL_APP_ID", OneSignal.Initialized.appID);
        Assert.NotNull(Object.FindObjectOfType<VideoAdSimulator>());
        Assert.Equal(new[] { "init", "validateIntegration", "setConsent", "loadInterstitial" }, IronSource.Calls);
    }

    [Fact]
    public void Loading_closes_the_curtains_loads_the_scene_and_opens_them_when_told()
    {
        // Starting from a level scene, LoadLevel closes the curtains and loads the target. A
        // second LoadLevel during that load is ignored, so LevelsMap wins over jump_2.
        SceneManager.LoadScene("jump_1");
        bool opened = false;
        var loading = LoadingManager.Instance;
        loading.OnCurtainsOpened += () => opened = true;
        loading.LoadLevel("LevelsMap");
        loading.LoadLevel("jump_2");
        Seconds(1.2f);
        Assert.Equal("LevelsMap", SceneManager.GetActiveScene().name);
        // The curtains stay shut with loadingProcess set until FinishLoading is called. Only then
        // does OnCurtainsOpened fire, after which the manager deactivates.
        Assert.True(loading.loadingProcess);
        loading.FinishLoading();
        Seconds(1.2f);
        Assert.True(opened);
        Assert.False(loading.gameObject.activeSelf);
    }

    [Fact]
    public void From_the_main_menu_a_scene_loads_at_once_and_the_main_menu_reopens_by_itself()
    {
        // From MainMenu the load finishes within two frames and leaves no loading process. Loading
        // MainMenu again opens by itself within 2.5 s, which is 150 frames, and the manager ends
        // inactive.
        SceneManager.LoadScene("MainMenu");
        LoadingManager.Instance.LoadLevel("LevelsMap");
        Frames(2);
        Assert.Equal("LevelsMap", SceneManager.GetActiveScene().name);
        Assert.False(LoadingManager.Instance.loadingProcess);
        LoadingManager.Instance.LoadLevel("MainMenu");
        Seconds(2.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(LoadingManager.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void An_action_runs_behind_the_curtains()
    {
        bool ran = false;
        // The action waits for the curtains to close and has not run after 0.5 s (30 frames), but
        // has by 1.1 s. The curtains then reopen without FinishLoading being called.
        LoadingManager.Instance.PlayCurtains(() => ran = true);
        Seconds(0.5f);
        Assert.False(ran);
        Seconds(0.6f);
        Assert.True(ran);
        Assert.True(LoadingManager.Instance.loadingProcess);
        Seconds(1.1f);
        Assert.False(LoadingManager.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void The_overlay_dims_and_clears()
    {
        var overlay = UI_Overlay.Instance;
        // ShowOverlay over 0.2 s fades the private overlay image to alpha 0.9 and sets showed.
        // HideOverlay fades it to 0 and deactivates the object.
        overlay.ShowOverlay(0.2f);
        Seconds(0.3f);
        Assert.True(overlay.showed);
        Assert.Equal(0.9f, Get<Image>(overlay, "overlay").color.a, 2);
        overlay.HideOverlay(0.2f, 0);
        Seconds(0.3f);
        Assert.Equal(0f, Get<Image>(overlay, "overlay").color.a, 2);
        Assert.False(overlay.gameObject.activeSelf);
    }

    [Fact]
    public void Scene_helpers_load_their_scenes()
    {
        // ToLevelsMapScene switches scenes after a delay: not yet done at 0.4 s, done by 0.6 s.
        Make("UILevel");
        GlobalSceneManager.Instance.ToLevelsMapScene();
        Seconds(0.4f);
        Assert.NotEqual("LevelsMap", SceneManager.GetActiveScene().name);
        Seconds(0.2f);
        Assert.Equal("LevelsMap", SceneManager.GetActiveScene().name);
        // TestLoading.Load switches to jump_26 at once, without any frames stepped.
        Make("Test", null, typeof(TestLoading)).GetComponent<TestLoading>().Load();
        Assert.Equal("jump_26", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Loads MainMenu and opens its room, so a UI_MainMenu exists after one frame.
    /// </summary>
    static UI_MainMenu MainMenu()
    {
        SceneManager.LoadScene("MainMenu");
        RoomManager.Instance.OpenRoom(RoomManager.Rooms.mainMenu);
        Frames(1);
        return Object.FindObjectOfType<UI_MainMenu>();
    }

    [Fact]
    public void Main_menu_asks_for_GDPR_first_then_plays_its_music_in_the_saved_language()
    {
        var menu = MainMenu();
        // On a fresh start the menu shows the GDPR window, holds back its music and becomes the
        // current room.
        Assert.True(menu.gdprWindow.activeSelf);
        Assert.DoesNotContain("Music_Chapter1_Love", MasterAudio.PlayedSounds);
        Assert.Equal(RoomManager.RoomUI.mainMenu, RoomManager.Instance.CurrentRoom.roomUI);

        // An empty Russian table makes the language available. With GDPR marked as shown and
        // Russian saved, a second menu load skips the window, plays the music and switches
        // localisation to Russian.
        I2.Loc.LocalizationManager.Languages["Russian"] = new Dictionary<string, string>();
        Options.data.showGDPR = true;
        Options.SetLanguage("Russian");
        menu = MainMenu();
        Assert.False(menu.gdprWindow.activeSelf);
        Assert.Contains("Music_Chapter1_Love", MasterAudio.PlayedSounds);
        Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
        // MuteMusic turns the music option off and mutes the Music bus.
        menu.MuteMusic();
        Assert.False(Options.data.music);
        Assert.Contains("Music", MasterAudio.MutedBuses);
    }

    [Fact]
    public void New_game_starts_level_one_and_later_the_map()
    {
        var menu = MainMenu();
        // With no progress, New Game loads the first level on the road and sets the current map
        // info to index 1.
        menu.NewGameBtn_Click();
        Seconds(1.2f);
        Assert.Equal(MapList.instance.road[0].sceneName, SceneManager.GetActiveScene().name);
        Assert.Equal(1, StageManager.GetInstance().GetCurrentMapInfo().trueIndex);

        // Once level 1 is passed, New Game goes to LevelsMap instead. FinishLoading ends the
        // curtains left by the previous level load before the menu is loaded again.
        LevelSaveManager.UpdateLevelState(new MapInfo { trueIndex = 1 }, LevelSaveManager.LevelState.PASSED);
        LoadingManager.Instance.FinishLoading();
        Seconds(1.2f);
        MainMenu().NewGameBtn_Click();
        Seconds(1.2f);
        Assert.Equal("LevelsMap", SceneManager.GetActiveScene().name);

        // from the main menu over the map, level 1 loads without the map's banner
        LevelSaveManager.UpdateLevelState(new MapInfo { trueIndex = 1 }, LevelSaveManager.LevelState.AVAILABLE);
        // Level 1 is set back to available and the menu is opened over the map room. Log messages
        // ending in Banner are collected, and none may appear while level 1 loads from here.
        LoadingManager.Instance.FinishLoading();
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.map);
        RoomManager.Instance.OpenRoom(RoomManager.Rooms.mainMenu);
        Seconds(1.2f);
        var banner = new List<string>();
        Application.RegisterLogCallback((m, st, t) => { if (m.EndsWith("Banner")) banner.Add(m); });
        Object.FindObjectOfType<UI_MainMenu>().NewGameBtn_Click();
        Seconds(1.2f);
        Assert.Equal(MapList.instance.road[0].sceneName, SceneManager.GetActiveScene().name);
        Assert.Empty(banner);
    }

    [Fact]
    public void Debug_buttons_unlock_every_level_and_reset_the_saves()
    {
        var menu = MainMenu();
        // Unlock10Levels makes level 2 and the first branch's root available at once, then loads
        // LevelsMap within two frames.
        menu.Unlock10Levels();
        var branch = MapList.instance.branches[0];
        Assert.Equal(LevelSaveManager.LevelState.AVAILABLE, LevelSaveManager.GetLevelData(2, 0).state);
        Assert.Equal(LevelSaveManager.LevelState.AVAILABLE, LevelSaveManager.GetLevelData(branch.trueIndex, branch.rootIndex).state);
        Frames(2);
        Assert.Equal("LevelsMap", SceneManager.GetActiveScene().name);

        Options.SetMusic(false);
        menu = MainMenu();
        // ResetSaves restores the default options and closes level 2 at once. The scene returns to
        // MainMenu only after the curtains, by 1.2 s.
        menu.ResetSaves();
        Assert.True(Options.data.music);
        Assert.Equal(LevelSaveManager.LevelState.CLOSED, LevelSaveManager.GetLevelData(2, 0).state);
        Seconds(1.2f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void A_rewarded_video_reports_completed_or_failed_behind_the_waiting_panel()
    {
        Boot();
        var ads = VideoAdSimulator.Instance;
        var results = new List<VideoAdSimulator.State>();
        ads.OnVideoEnd += s => results.Add(s);
        // ShowAd shows the waiting panel. A successful video reports completed after about a
        // second and hides the panel.
        ads.ShowAd();
        Assert.True(WaitingPanel.instance.gameObject.activeSelf);
        Seconds(1.1f);
        Assert.Equal(new[] { VideoAdSimulator.State.completed }, results);
        Assert.False(WaitingPanel.instance.gameObject.activeSelf);

        // With the show-failure flag set, the next ad reports failed within two frames and still
        // hides the waiting panel.
        IronSource.RewardedVideoShowFails = true;
        ads.ShowAd();
        Frames(2);
        Assert.Equal(VideoAdSimulator.State.failed, results[1]);
        Assert.False(WaitingPanel.instance.gameObject.activeSelf);
    }

    /// <summary>
    /// Presses the simple reward, requests an interstitial, waits, and returns the total number of
    /// showInterstitial calls recorded so far. The total keeps counting across calls within a test.
    /// </summary>
    static int Interstitial(VideoAdSimulator ads)
    {
        Call(ads, "SimpleRewardPressed");
        Call(ads, "ShowInterstitial");
        Seconds(1.1f);
        return IronSource.Calls.FindAll(c => c == "showInterstitial").Count;
    }

    [Fact]
    public void An_interstitial_is_skipped_when_bought_off_on_tutorial_levels_and_before_its_interval()
    {
        Boot();
        var ads = VideoAdSimulator.Instance;
        // Level 1 gets no interstitial. Level 5 gets one and sends an interstitialVideo event with
        // place betweenLevels.
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 1 }, StageManager.GameMode.DEFAULT);
        Assert.Equal(0, Interstitial(ads));
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 5 }, StageManager.GameMode.DEFAULT);
        Assert.Equal(1, Interstitial(ads));
        Assert.Contains(Analytics.Sent, e => e.name == "interstitialVideo" && (string)e.data["place"] == "betweenLevels");
        // An immediate retry is held back by the interval. After timeBetweenInterstitial has
        // passed, showInterstitial set to false still blocks it, and setting it back to true lets
        // the second one through.
        Assert.Equal(1, Interstitial(ads));
        Seconds(Consts.Instance.consts.timeBetweenInterstitial);
        Options.data.showInterstitial = false;
        Assert.Equal(1, Interstitial(ads));
        Options.data.showInterstitial = true;
        Assert.Equal(2, Interstitial(ads));
    }

    [Fact]
    public void The_video_button_pulses()
    {
        var button = Make("VideoButton", null, typeof(VideoButton));
        // StartAnimation pulses the scale above 1. By 0.55 s x has fallen below 1.09 while y is
        // still above 1.
        button.GetComponent<VideoButton>().StartAnimation();
        Seconds(0.2f);
        Assert.True(button.transform.localScale.x > 1f);
        Seconds(0.35f);
        Assert.True(button.transform.localScale.y > 1f && button.transform.localScale.x < 1.09f);
    }

    [Fact]
    public void Level_and_video_events_are_sent_only_with_consent()
    {
        var ga = Boot();
        var analytic = GameModel.GetInstance().analytic;
        // Level 3 on root 2 in TIME mode is named Level_2.3_time, root first. Start and complete
        // go to GameAnalytics and Facebook, the fire-fly video goes to Facebook and Google
        // Analytics, and Unity Analytics receives three events.
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 3, rootIndex = 2 }, StageManager.GameMode.TIME);
        Call(analytic, "LogStartLevel");
        Call(analytic, "LogCompleteLevel");
        Call(analytic, "LogFireFlyRewardedVideo");
        Assert.Equal(new[] { GAProgressionStatus.Start, GAProgressionStatus.Complete }, GameAnalytics.ProgressionEvents.ConvertAll(e => e.Key));
        Assert.Equal("Level_2.3_time", GameAnalytics.ProgressionEvents[0].Value);
        Assert.Equal(new[] { "fb_level_start", "fb_level_complete", "rewardedVideo" }, FB.LoggedEvents.ConvertAll(e => e.Name));
        Assert.Contains(GoogleAnalyticsV4.LoggedEvents, e => e.Category == "rewardedVideo" && e.Action == "FireFly");
        Assert.Equal(3, Analytics.Sent.Count);

        // With analytics consent off, the fail and times-up calls add nothing to the GameAnalytics
        // or Facebook records.
        Options.data.consent_analytic = false;
        Call(analytic, "LogFailLevel");
        Call(analytic, "LogTimesUpVideoAd");
        Assert.Equal(2, GameAnalytics.ProgressionEvents.Count);
        Assert.Equal(3, FB.LoggedEvents.Count);
    }

    /// <summary>
    /// Makes a Level for Level.Instance and pausing, then an item with events enabled on its
    /// BaseLevelItem, and a PlaySoundScript with the given delay and Door_Open as its sound,
    /// started by hand.
    /// </summary>
    static PlaySoundScript SoundItem(float delay)
    {
        Make("Level", null, typeof(Level));
        var go = Make("Item");
        Add<BaseLevelItem>(go, ("IsEvents", true));
        var item = Add<PlaySoundScript>(go, ("pauseDuration", delay), ("defaultSound", "Door_Open"));
        item.StartItem();
        return item;
    }

    [Fact]
    public void A_sound_plays_after_its_delay_and_holds_with_the_level_pause()
    {
        // With a 0.5 s delay, 0.3 s pass before the pause. The pause holds the timer through the
        // next 0.5 s, so nothing plays. After unpausing, 0.3 s more crosses the delay and
        // Door_Open plays once.
        var item = SoundItem(0.5f);
        item.DoPlaySound();
        Seconds(0.3f);
        Level.Instance.PauseLevel();
        Seconds(0.5f);
        Assert.Empty(MasterAudio.PlayedSounds);
        Level.Instance.PauseLevel();
        Seconds(0.3f);
        Assert.Equal(new[] { "Door_Open" }, MasterAudio.PlayedSounds);
        // PauseLevel toggles the pause. This third call pauses again and stops the playing audio.
        Level.Instance.PauseLevel();
        Assert.False(MasterAudio.Playing[0].VarAudio.isPlaying);

        // After unpausing, a second DoPlaySound adds no sound within two frames, because its delay
        // has not yet passed.
        Level.Instance.PauseLevel();
        item.DoPlaySound();
        Frames(2);
        Assert.Single(MasterAudio.PlayedSounds);
    }

    [Fact]
    public void Sounds_follow_the_sound_option_and_an_empty_name_plays_nothing()
    {
        // With no delay the default sound plays at once and an empty custom name plays nothing.
        // After MuteSound the default sound no longer plays, the Sounds bus is muted and the
        // option is saved as off.
        var item = SoundItem(0f);
        item.DoPlaySound();
        item.DoPlayCustomSound("");
        Make("Menu", null, typeof(Canvas)).AddComponent<UI_MainMenu>().MuteSound();
        item.DoPlaySound();
        Assert.Equal(new[] { "Door_Open" }, MasterAudio.PlayedSounds);
        Assert.Contains("Sounds", MasterAudio.MutedBuses);
        Assert.Contains("\"sound\":false", PlayerPrefs.GetString("Options"));
    }

    [Fact]
    public void Game_settings_are_saved_under_SETTINGS_and_read_from_the_file()
    {
        // An empty GameSettings saves as {} under SETTINGS, and both Load and LoadFromFile return
        // an object.
        new GameSettings().Save();
        Assert.Equal("{}", PlayerPrefs.GetString("SETTINGS"));
        Assert.NotNull(GameSettings.Load());
        Assert.NotNull(GameSettings.LoadFromFile());
    }

    [Fact]
    public void The_key_sequence_toggles_developer_mode_and_the_debug_panel_follows()
    {
        // The debug panel hides itself when created. The key run 0, 1, 2, 9, 0, 1, 2, 3 leaves
        // developer mode off, and a following 4 turns it on, which shows the panel and its title.
        var panel = Add<DebugPanel>(Make("DebugPanel"), ("developTitle", Make("Title")));
        Assert.False(panel.gameObject.activeSelf);
        var keys = Make("Keys", null, typeof(DevelopMode)).GetComponent<DevelopMode>();
        foreach (var k in new[] { 0, 1, 2, 9, 0, 1, 2, 3 }) keys.GetKey(k);
        Assert.False(Options.data.developMode);
        keys.GetKey(4);
        Assert.True(Options.data.developMode);
        Assert.True(panel.gameObject.activeSelf && panel.developTitle.activeSelf);

        // Even with a remote value of 7 for gp_maxHearts, PrintConstsSO logs maxHearts = 4 and no
        // initHearts line.
        RemoteSettings.Values["gp_maxHearts"] = 7;
        var logs = new List<string>();
        Application.LogCallback hook = (m, s, t) => logs.Add(m);
        Application.RegisterLogCallback(hook);
        panel.PrintConstsSO();
        Assert.Contains("maxHearts = 4", logs);
        Assert.DoesNotContain(logs, l => l.StartsWith("initHearts"));
    }

    [Fact]
    public void The_console_shows_the_log_and_the_main_menu_removes_it()
    {
        var menu = MainMenu();
        // The console records logs and errors as Log and Error lines and leaves warnings out.
        // ShowHideConsole sets show, and RemoveConsole destroys the console after a frame, which
        // Unity's overloaded == then reports as null.
        var console = Make("Console", null, typeof(MyConsole)).GetComponent<MyConsole>();
        Debug.Log("hello");
        Debug.LogWarning("skipped");
        Debug.LogError("bad");
        Assert.Equal("Log: hello\nError: bad\n", Get<string>(console, "output"));
        console.ShowHideConsole();
        Assert.True(console.show);
        menu.RemoveConsole();
        Frames(1);
        Assert.True(console == null);
    }
}
