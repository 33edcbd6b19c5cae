/*
 * Runs the level's screens end to end in a Unity scene. Each test loads a level through Play and
 * builds the UI it needs with the reflective Ui builder and the GameOver, Complete and Hud
 * assemblers. It then lets frames or seconds pass and checks rooms, wallet, saves and loaded
 * scenes. Ui fills unset serialized object fields with fresh children, and explicit field pairs,
 * nulls included, override that. The static counters loads, closed and walletBefore are reset
 * inside the helpers that hook them, so a test reads them only after calling that helper.
 */
using System;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelScreenTests : Scene
{
    // A component whose serialized object fields left unset hold new children named after them, as the level's UI hierarchy does.
    static T Ui<T>(string name, Transform parent = null, params (string, object)[] fields) where T : Component => (T)Ui(typeof(T), Make(name, parent), fields, 0);

    /// <summary>
    /// Adds component t to go and returns it. Explicit pairs are set first. Then each still-null
    /// public or [SerializeField] field of type GameObject, Transform or a concrete Component,
    /// declared by t or its game-side base types, gets a child named after the field. Components
    /// made for fields are built the same way one level deeper. So components at depth 0 and 1 have
    /// their fields filled, and those created at depth 2 keep their nulls.
    /// </summary>
    static Component Ui(Type t, GameObject go, (string f, object v)[] fields, int depth)
    {
        // Unity defers Awake and OnEnable on an inactive object, so deactivating here lets them
        // run at the SetActive(active) below with every reference already set. The caller's state
        // is restored there, so an object passed in inactive stays inactive.
        bool active = go.activeSelf;
        go.SetActive(false);
        // The UI components here expect a RectTransform, which is added only when the object does
        // not already have one.
        if (!(go.transform is RectTransform)) go.AddComponent<RectTransform>();
        var c = go.AddComponent(t);
        // Explicit pairs win: the scan below also skips any field named in them, so a pair with a
        // null value such as ("LevelComplete", null) keeps that field empty instead of creating a
        // child for it.
        foreach (var (f, v) in fields) Set(c, f, v);
        // Walks t and its base types, stopping at MonoBehaviour or at the first type from the
        // assembly that defines Component, so engine-declared fields are never filled.
        // DeclaredOnly visits each type's private fields exactly once.
        for (var ty = t; depth < 2 && ty != typeof(MonoBehaviour) && ty.Assembly != typeof(Component).Assembly; ty = ty.BaseType)
            foreach (var fi in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var ft = fi.FieldType;
                // A field is skipped if it already holds a value, is named in the explicit pairs,
                // or is neither public nor marked [SerializeField].
                if (fi.GetValue(c) != null || fields.Any(f => f.f == fi.Name) || !(fi.IsPublic || fi.IsDefined(typeof(SerializeField)))) continue;
                // GameObject and Transform fields get a bare child with a RectTransform.
                // Non-abstract component types get a child built recursively at depth + 1. Arrays,
                // abstract types and every other field type stay null.
                if (ft == typeof(GameObject)) fi.SetValue(c, Make(fi.Name, go.transform, typeof(RectTransform)));
                else if (ft == typeof(Transform)) fi.SetValue(c, Make(fi.Name, go.transform, typeof(RectTransform)).transform);
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) fi.SetValue(c, Ui(ft, Make(fi.Name, go.transform), new (string, object)[0], depth + 1));
            }
        go.SetActive(active);
        return c;
    }

    /// <summary>
    /// Loads the scene, records info and mode as the current level and only then creates the Level
    /// object. In TIME mode a lone exit door at x = 50 is listed before the level is made.
    /// </summary>
    static Level Play(MapInfo info, StageManager.GameMode mode = StageManager.GameMode.DEFAULT)
    {
        SceneManager.LoadScene(info.sceneName);
        StageManager.GetInstance().SetCurrentLevel(info, mode);
        if (mode == StageManager.GameMode.TIME) LevelKit.List(LevelKit.Door(new Vector3(50, 0, 0)));
        return LevelKit.NewLevel();
    }

    /// <summary>
    /// Level 5 with coins and a 3-second time limit, which the time-mode tests build on: after
    /// Seconds(4) the times-up room is already showing.
    /// </summary>
    static readonly MapInfo Level5 = new MapInfo { trueIndex = 5, sceneName = "Level5", hasCoins = true, timeModeSec = 3 };

    [Fact]
    public void The_level_routes_its_ends_to_their_screens()
    {
        var level = Play(Level5);
        // Both end screens are kept null, while blockCanvas and timesUpPanel come from the
        // children the builder creates.
        var ui = Ui<UI_Level>("UILevel", null, ("LevelComplete", null), ("LevelGameOver", null));
        Frames(2);
        // Bob starting to die should raise the block canvas at once, with no frame passing in
        // between.
        level.onBobStartsDie();
        Assert.True(ui.blockCanvas.activeSelf);
        level.TimesUp();
        // Thirty frames give the times-up room time to open before the room and the panel are
        // checked.
        Frames(30);
        Assert.Equal(RoomManager.RoomUI.levelTimeFailed, RoomManager.Instance.CurrentRoom.roomUI);
        Assert.True(ui.timesUpPanel.gameObject.activeSelf);
    }

    /// <summary>
    /// Counts scene loads since the last GameOver call, which resets it to 0.
    /// </summary>
    static int loads;
    /// <summary>
    /// Builds the game-over screen under parent and leaves it inactive. UI_LevelGameOver,
    /// RestartPlay and ContinuePlay share one object, and the crying Bob's skeleton data names
    /// bob_cry_for_game_over followed by curtains_closed_loading.
    /// </summary>
    static UI_LevelGameOver GameOver(Transform parent)
    {
        var go = Make("LevelGameOver", parent);
        go.SetActive(false);
        var bobData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        bobData.SetAnimation("bob_cry_for_game_over", 1f, ("curtains_closed_loading", 0.8f));
        var over = (UI_LevelGameOver)Ui(typeof(UI_LevelGameOver), go, new (string, object)[0], 0);
        // The bob child the builder made for UI_LevelGameOver gets its SkeletonGraphic added
        // afterwards.
        over.bob.gameObject.AddComponent<SkeletonGraphic>();
        // RestartPlay is given its bob explicitly, a CryingBob child carrying the skeleton data
        // above, instead of an empty auto-created one.
        var restart = Ui(typeof(RestartPlay), go, new (string, object)[] { ("bob", Add<SkeletonGraphic>(Make("CryingBob", go.transform), ("skeletonDataAsset", bobData))) }, 0);
        var cont = Ui(typeof(ContinuePlay), go, new (string, object)[0], 0);
        // Both panels' messagePanel children need a CanvasGroup, which the builder does not add.
        foreach (var c in new[] { restart, cont }) Get<RectTransform>(c, "messagePanel").gameObject.AddComponent<CanvasGroup>();
        // The handler is attached before loads is zeroed, so only scene loads after this call
        // count.
        SceneManager.sceneLoaded += (s, m) => loads++;
        loads = 0;
        return over;
    }

    [Fact]
    public void A_failed_level_takes_a_heart_and_reloads()
    {
        var level = Play(Level5);
        var ui = Ui<UI_Level>("UILevel", null, ("LevelComplete", null), ("LevelGameOver", GameOver(null).transform));
        Frames(2);
        // Hearts are read once the level has started, so the expected loss is exactly one.
        int hearts = PlayerWallet.Wallet.hearts;
        level.FailLevel();
        Seconds(1);
        Assert.Equal(RoomManager.RoomUI.levelFailed, RoomManager.Instance.CurrentRoom.roomUI);
        Assert.Equal(hearts - 1, PlayerWallet.Wallet.hearts);
        // Four more seconds cover the game-over sequence, after which exactly one reload and a
        // restart run are expected.
        Seconds(4);
        Assert.Equal(1, loads);
        Assert.Equal(StageManager.RunFrom.restart, StageManager.GetInstance().currentRunFrom);
    }

    [Fact]
    public void With_infinite_hearts_a_failed_level_reloads_at_once_and_keeps_the_hearts()
    {
        // Buying the non-consumable hearts_endless goods before the level starts sets up the
        // infinite-hearts case. The reload is then expected within 3 s with the heart count
        // unchanged.
        GoodsManager.PurchaseGoods(new Goods { id = "hearts_endless", consumable = false });
        var level = Play(Level5);
        Ui<UI_Level>("UILevel", null, ("LevelComplete", null), ("LevelGameOver", GameOver(null).transform));
        Frames(2);
        int hearts = PlayerWallet.Wallet.hearts;
        level.FailLevel();
        Seconds(3);
        Assert.Equal(1, loads);
        Assert.Equal("Level5", SceneManager.GetActiveScene().name);
        Assert.Equal(hearts, PlayerWallet.Wallet.hearts);
    }

    /// <summary>
    /// Builds the level-complete screen inactive under parent, with everything UI_LevelComplete
    /// animates. Three coin graphics share one skeleton data, the chest and star graphics start on
    /// &lt;star&gt;, a CoinsPlate acts as receiver, and there are two reward buttons.
    /// </summary>
    static UI_LevelComplete Complete(Transform parent)
    {
        var go = Make("LevelComplete", parent);
        go.SetActive(false);
        var coinData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // Six coin animations, animation_money1_no_chest and animation_money1_for_chest up to
        // money3, each followed by start_animation_chest.
        for (int i = 1; i <= 3; i++)
            foreach (var end in new[] { "_no_chest", "_for_chest" }) coinData.SetAnimation("animation_money" + i + end, 2f, ("start_animation_chest", 1.5f));
        var starData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        starData.SetAnimation("<star>", 1f, ("move_all", 0.3f), ("+money", 0.6f));
        var chest = Add<SkeletonGraphic>(Make("chest", go.transform), ("skeletonDataAsset", starData), ("startingAnimation", "<star>"));
        chest.gameObject.SetActive(false);
        var coins = Enumerable.Range(1, 3).Select(i => Add<SkeletonGraphic>(Make("coin" + i, go.transform), ("skeletonDataAsset", coinData))).ToArray();
        var star = Add<SkeletonGraphic>(Make("star", go.transform), ("skeletonDataAsset", starData), ("startingAnimation", "<star>"));
        star.gameObject.SetActive(false);
        foreach (var coin in coins) coin.gameObject.SetActive(false);
        var receiver = Ui<FlyingCoinsReceiver>("CoinsPlate", go.transform);
        // Each reward button holds container/reward, a Text with Outline and Shadow, and
        // container/coinPic/coinsSender. The sender is a FlyingCoins2 using the FlyngCoin prefab
        // from Resources, aimed at the shared receiver. The buttons are enumerated once, by the
        // ToArray below.
        var buttons = new[] { "buttonRewardSimple", "buttonRewardVideo" }.Select(n =>
        {
            var b = Make(n, go.transform, typeof(RectTransform));
            Make("reward", Make("container", b.transform, typeof(RectTransform)).transform, typeof(RectTransform), typeof(Text), typeof(Outline), typeof(Shadow));
            var pic = Make("coinPic", b.transform.Find("container"), typeof(RectTransform));
            Ui<FlyingCoins2>("coinsSender", pic.transform, ("coinPrefab", Resources.Load("UI/FlyingCoins/FlyngCoin") as GameObject), ("coinsReceiver", receiver));
            return (n, (object)b);
        });
        // The button names match the fields they fill. starsPlate and flyingCoins are forced to
        // stay null and skins gets four empty slots. panel and rewardPanel come with the Image and
        // CanvasGroup components they need.
        var c = (UI_LevelComplete)Ui(typeof(UI_LevelComplete), go, buttons.Concat(new (string, object)[] {
            ("coins", coins), ("star", star.gameObject), ("chest", chest.gameObject), ("coinsReceiver", receiver), ("starsPlate", null), ("flyingCoins", null), ("skins", new Sprite[4]),
            ("panel", Make("panel", go.transform, typeof(RectTransform), typeof(Image), typeof(CanvasGroup))),
            ("rewardPanel", Make("rewardPanel", go.transform, typeof(RectTransform), typeof(CanvasGroup))) }).ToArray(), 0);
        // bob and lightAnim are auto-created GameObjects, so their SkeletonGraphic is added here.
        foreach (var f in new[] { "bob", "lightAnim" }) Get<GameObject>(c, f).AddComponent<SkeletonGraphic>();
        return c;
    }

    /// <summary>
    /// Both are set by Completed: closed counts OnClosePanel calls, and walletBefore is the coin
    /// balance just before coins are found and the level ends.
    /// </summary>
    static int closed, walletBefore;
    /// <summary>
    /// Plays info in mode with the completion screen in place and finds coinsFound blue coins plus
    /// the chest if asked. It ends the level the way the mode does and waits 4 s so the panel is
    /// open before returning it.
    /// </summary>
    static UI_LevelComplete Completed(MapInfo info, StageManager.GameMode mode = StageManager.GameMode.DEFAULT, int coinsFound = 1, bool chest = false)
    {
        var level = Play(info, mode);
        var ui = Ui<UI_Level>("UILevel", null, ("LevelComplete", Complete(null).transform), ("LevelGameOver", null));
        // TIME mode also needs a UI_TimePanel under the level UI.
        if (mode == StageManager.GameMode.TIME) Ui<UI_TimePanel>("time", ui.transform);
        Frames(2);
        walletBefore = PlayerWallet.Wallet.coins;
        closed = 0;
        var complete = ui.LevelComplete.GetComponent<UI_LevelComplete>();
        complete.OnClosePanel += () => closed++;
        for (int i = 0; i < coinsFound; i++) StageManager.GetInstance().FindCoins(1, ItemCoin.CoinColor.blue);
        if (chest) StageManager.GetInstance().CollectChest();
        if (mode == StageManager.GameMode.TIME) level.CompleteLevelTime(); else level.CompleteLevel();
        Seconds(4);
        return complete;
    }

    /// <summary>
    /// Cases are (chest, video, videoFails, reward, foundBefore). A plain run shows 15 and the
    /// simple button pays it. With the chest the panel shows 65 and a completed video pays 130,
    /// twice that. A failed video pays nothing and leaves the panel open. A replay after two
    /// earlier coins shows and pays 10.
    /// </summary>
    [Theory]
    [InlineData(false, false, false, 15, 0)]
    [InlineData(true, true, false, 130, 0)]
    [InlineData(false, true, true, 0, 0)]
    [InlineData(false, false, false, 10, 2)]
    public void A_completed_level_counts_the_found_coin_and_chest_and_flies_the_simple_or_video_doubled_reward_into_the_wallet(bool chest, bool video, bool videoFails, int reward, int foundBefore)
    {
        // Decides whether this run's rewarded video show fails.
        IronSource.RewardedVideoShowFails = videoFails;
        // A replay: an earlier run found more coins than this one does.
        if (foundBefore > 0) PlayerPrefs.SetString("SavedLevels", "{\"levelsData\":[{\"id\":\"0-5\",\"foundCoins\":[" + string.Join(",", new int[foundBefore]) + "],\"state\":2}]}");
        LevelSaveManager.LoadLevels();
        var complete = Completed(new MapInfo { trueIndex = 5, sceneName = "Level5", hasCoins = true, hasChest = chest }, chest: chest);
        Assert.Equal(chest ? UI_LevelComplete.PanelType.CoinChest : UI_LevelComplete.PanelType.Coin, complete.type);
        Assert.Equal(foundBefore > 0 ? "10" : chest ? "65" : "15", complete.rewardCountText.text);
        if (video) complete.VideoRewardButton(); else complete.SimpleRewardButton();
        Seconds(6);
        Assert.Equal(walletBefore + reward, PlayerWallet.Wallet.coins);
        // OnClosePanel fires once only when a reward was paid; after a failed video the panel
        // stays open.
        Assert.Equal(reward > 0 ? 1 : 0, closed);
        // An interstitial is expected only on the simple-reward path.
        Assert.Equal(!video, IronSource.Calls.Contains("showInterstitial"));
    }

    [Fact]
    public void A_time_mode_level_completed_adds_a_star_and_its_coins()
    {
        // Stars are read before the run. The time-mode finish should add one star, show 30 and
        // save level 5 as PASSED_TIME.
        int stars = PlayerWallet.Wallet.stars;
        var complete = Completed(Level5, StageManager.GameMode.TIME);
        Assert.Equal(UI_LevelComplete.PanelType.Star, complete.type);
        Assert.Equal(stars + 1, PlayerWallet.Wallet.stars);
        Assert.Equal("30", complete.rewardCountText.text);
        Assert.Equal(LevelSaveManager.LevelState.PASSED_TIME, LevelSaveManager.GetLevelData(5, 0).state);
    }

    [Theory]
    [InlineData(1, 0, "Level_2")]
    [InlineData(1, 2, "LevelsMap")]
    public void Leaving_a_completed_level_goes_on_to_the_next_tutorial_level_or_to_the_map(int index, int root, string next)
    {
        // Level 1 of root 0 leads on to Level_2 and opens level data (2, 0). Index 1 of root 2
        // returns to LevelsMap and leaves (2, 0) closed.
        var info = MapList.instance.GetMapInfoByIndex(index, root);
        // With no coin found the panel is the tutorial one.
        var complete = Completed(info, coinsFound: 0);
        Assert.Equal(UI_LevelComplete.PanelType.Tutorial, complete.type);
        // The menu button, added under the panel, is expected to close it (closed becomes 1) and
        // load the next scene.
        Add<UI_MenuButton>(Make("menu", complete.transform)).CloseAndLoad();
        Seconds(3);
        Assert.Equal(1, closed);
        Assert.Equal(next, SceneManager.GetActiveScene().name);
        Assert.Equal(root == 0 ? LevelSaveManager.LevelState.AVAILABLE : LevelSaveManager.LevelState.CLOSED, LevelSaveManager.GetLevelData(2, 0).state);
    }

    [Theory]
    [InlineData(false, "MainMenu")]
    [InlineData(true, "LevelsMap")]
    public void Leaving_an_unfinished_level_goes_to_the_main_menu_until_the_first_level_is_passed(bool firstPassed, string next)
    {
        // Marking level 1 of root 0 passed switches the exit target from MainMenu to LevelsMap.
        if (firstPassed) LevelSaveManager.UpdateLevelState(MapList.instance.GetMapInfoByIndex(1, 0), LevelSaveManager.LevelState.PASSED);
        Play(Level5);
        Frames(2);
        // No completion screen exists here; the menu button alone decides where leaving goes.
        Add<UI_MenuButton>(Make("menu")).CloseAndLoad();
        Seconds(3);
        Assert.Equal(next, SceneManager.GetActiveScene().name);
    }

    // The level's UI as the scene holds it: the HUD (buttons, counters, time panel), the times-up room and the pause room with its overlay.
    static UI_Level Hud(MapInfo info, StageManager.GameMode mode = StageManager.GameMode.DEFAULT)
    {
        Play(info, mode);
        var root = Make("UILevel");
        // The root stays inactive until every piece is wired and is activated at the end, so all
        // these components wake with their references set.
        root.SetActive(false);
        var time = Ui<UI_TimePanel>("timePanel", root.transform);
        // The time panel starts hidden; the tests expect UI_GameButtons to show it only in TIME
        // mode.
        time.gameObject.SetActive(false);
        var up = Ui<UI_TimesUpPanel>("timesUp", root.transform);
        // The times-up panel's fade animation is given the CanvasGroup added here.
        Ui(typeof(AlphaOffUIAnimation), up.gameObject, new (string, object)[] { ("canvasGroup", up.gameObject.AddComponent<CanvasGroup>()) }, 0);
        up.gameObject.SetActive(false);
        var pause = Ui<PauseUIAnimation>("LevelPause", root.transform);
        // The five pause-animation parts get CanvasGroups the builder does not add.
        foreach (var f in new[] { "titleContainer", "centralImage", "mapButton", "resumeButton", "restartButton" }) Get<Transform>(pause, f).gameObject.AddComponent<CanvasGroup>();
        Ui(typeof(UI_LevelPause), pause.gameObject, new (string, object)[0], 0);
        foreach (var f in new[] { "soundButton", "musicButton" }) Get<OnOffButton>(pause.GetComponent<UI_LevelPause>(), f).gameObject.AddComponent<Image>();
        Ui<overlayLevel>("overlay", pause.transform);
        Ui(typeof(LevelUIAnimation), root, new (string, object)[0], 0);
        // y = 5 is where the tests later find the hidden pause button, against y = 0 while it
        // shows.
        Get<Transform>(root.GetComponent<LevelUIAnimation>(), "pauseButtonEndPos").position = new Vector3(0, 5, 0);
        // The chest counter's animation starts frozen at timeScale 0, so collecting the chest can
        // be seen setting it to 1.
        Ui(typeof(UI_GameButtons), root, new (string, object)[] { ("timePanel", time.gameObject) }, 0).GetComponent<UI_GameButtons>().chest.timeScale = 0;
        // LevelComplete stays null, the game-over screen is built under the root and the times-up
        // panel is passed in.
        var ui = (UI_Level)Ui(typeof(UI_Level), root, new (string, object)[] { ("LevelComplete", null), ("LevelGameOver", GameOver(root.transform).transform), ("timesUpPanel", up.transform) }, 0);
        root.SetActive(true);
        return ui;
    }

    static RoomManager.RoomUI Room => RoomManager.Instance.CurrentRoom.roomUI;

    [Fact]
    public void The_HUD_counts_coins_and_the_chest_and_hides_when_the_level_ends()
    {
        var ui = Hud(Level5);
        var hud = ui.GetComponent<UI_GameButtons>();
        Frames(2);
        // Default mode keeps the time panel hidden.
        Assert.False(hud.timePanel.activeSelf);
        StageManager.GetInstance().FindCoins(1, ItemCoin.CoinColor.green);
        StageManager.GetInstance().CollectChest();
        Assert.Equal("money_animation_1", hud.coins.AnimationState.GetCurrent(0).Animation.Name);
        Assert.Equal(1, hud.chest.timeScale);
        Level.Instance.FailLevel();
        // 0.6 s after the failure the pause button should sit at pauseButtonEndPos.
        Seconds(0.6f);
        Assert.Equal(5, ui.transform.Find("pauseButton").position.y);
    }

    [Fact]
    public void The_time_mode_countdown_holds_while_paused_and_stops_when_Bob_dies()
    {
        var ui = Hud(Level5, StageManager.GameMode.TIME);
        var level = Level.Instance;
        Frames(2);
        Assert.True(ui.GetComponent<UI_GameButtons>().timePanel.activeSelf);
        // With the 3-second limit, one running second leaves 0:02, and the five paused seconds
        // must not lower it.
        Seconds(1);
        level.PauseLevel();
        Seconds(5);
        Assert.Equal("0:02", Get<Text>(UI_TimePanel.Instance, "timeText").text);
        level.PauseLevel();
        Seconds(1);
        // Bob dies with one second left. Five seconds later the room is still levelGame, so the
        // countdown no longer ends in times-up, and the block canvas is up.
        level.onBobStartsDie();
        Seconds(5);
        Assert.Equal(RoomManager.RoomUI.levelGame, Room);
        Assert.True(ui.blockCanvas.activeSelf);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void Times_up_offers_seconds_for_a_video_and_resumes_the_level_only_after_a_completed_one(bool videoFails, bool offline)
    {
        IronSource.RewardedVideoShowFails = videoFails;
        if (offline) Application.internetReachability = NetworkReachability.NotReachable;
        var ui = Hud(Level5, StageManager.GameMode.TIME);
        // Four seconds outlast the 3-second limit, so the level is paused in the times-up room.
        Seconds(4);
        Assert.Equal(RoomManager.RoomUI.levelTimeFailed, Room);
        Assert.True(Level.Instance.IsPauseLevel);
        var up = ui.timesUpPanel.GetComponent<UI_TimesUpPanel>();
        Assert.Equal("+0:10", Get<Text>(up, "addTimeText").text);
        up.ButtonVideo();
        Seconds(3);
        Assert.Equal(videoFails, Level.Instance.IsPauseLevel);
        Assert.Equal(offline ? RoomManager.RoomUI.modalWindow : videoFails ? RoomManager.RoomUI.levelTimeFailed : RoomManager.RoomUI.levelGame, Room);
        Assert.Equal(!videoFails, StageManager.GetInstance().currentRunFrom == StageManager.RunFrom.addTime);
        // After a completed video the timer is expected between 8 and 10 seconds, with the 10
        // offered seconds added.
        if (!videoFails) Assert.InRange(UI_TimePanel.Instance.GetTimer(), 8f, 10f);
        // The pause button stays hidden at y = 5 after a failed video and is back at 0 once play
        // resumes.
        Assert.Equal(videoFails ? 5 : 0, ui.transform.Find("pauseButton").position.y);
        Assert.False(WaitingPanel.instance.gameObject.activeSelf);
        Assert.Equal(offline ? 0 : 1, IronSource.Calls.Count(c => c == "showRewardedVideo"));
        Assert.Equal(offline, ModalWindows.instance.GetWindowByType(ModalWindows.WindowType.commonWindow).activeInHierarchy);
    }

    [Fact]
    public void Pause_holds_the_level_in_the_pause_room_and_resume_lets_it_go()
    {
        var ui = Hud(Level5);
        var btn = Ui<UI_PauseButton>("pause", ui.transform, ("pauseRoomAnimation", ui.GetComponentInChildren<PauseUIAnimation>()));
        // Bob spawns at the origin, so he falls whenever the level runs.
        var bob = LevelKit.Bob(Vector3.zero);
        Frames(2);
        btn.PauseLevel();
        // The position taken right after pausing must hold through the two paused seconds.
        Vector3 held = bob.transform.position;
        Seconds(2);
        Assert.True(Level.Instance.IsPauseLevel);
        Assert.Equal(held, bob.transform.position);
        Assert.Equal(0, bob.bob_animation.timeScale);
        Assert.Equal(RoomManager.RoomUI.levelPause, Room);
        btn.ResumeLevel();
        Seconds(3);
        // Once resumed he falls below that point.
        Assert.True(bob.transform.position.y < held.y);
        Assert.Equal(1, bob.bob_animation.timeScale);
        Assert.False(Level.Instance.IsPauseLevel);
        Assert.Equal(RoomManager.RoomUI.levelGame, Room);
    }

    [Fact]
    public void The_pause_menu_names_the_level_toggles_sound_and_music_and_hides_back_into_the_level_or_quits_to_the_map()
    {
        // trueIndex 2 under root 3 should read 3.2 in the title.
        var ui = Hud(new MapInfo { trueIndex = 2, rootIndex = 3, sceneName = "Level_3_2" });
        var menu = ui.GetComponentInChildren<UI_LevelPause>();
        Frames(2);
        Assert.Equal("3.2", menu.levelText.text);
        menu.SoundButton();
        menu.MusicButton();
        // One press of each button should turn sound and music off, both in the options and on the
        // buttons.
        Assert.Equal((false, false, false, false), (Options.data.sound, Options.data.music, menu.soundButton.isOn, menu.musicButton.isOn));
        Level.Instance.PauseLevel();
        // The buttons are hidden by hand so HideOverlay can be seen bringing them back as it
        // resumes the level.
        ui.UI_Buttons.SetActive(false);
        var overlay = ui.GetComponentInChildren<overlayLevel>();
        overlay.HideOverlay();
        Seconds(2);
        Assert.False(Level.Instance.IsPauseLevel);
        Assert.True(ui.UI_Buttons.activeSelf);
        // The overlay is reactivated before ToMainMenu, which should add a UI_OverlayLoading under
        // the level UI and then load LevelsMap.
        overlay.gameObject.SetActive(true);
        overlay.ToMainMenu();
        Assert.NotNull(ui.transform.Find("UI_OverlayLoading"));
        Seconds(1);
        Assert.Equal("LevelsMap", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Continue_flies_Bob_back_to_his_checkpoint_and_lets_the_level_go_on()
    {
        var ui = Hud(Level5);
        var bob = LevelKit.Bob(new Vector3(1, 0, 0));
        // The checkpoint sits on Bob's spawn point, so his start position is that point.
        LevelKit.List(LevelKit.Checkpoint(new Vector3(1, 0, 0)));
        var over = ui.LevelGameOver.GetComponent<UI_LevelGameOver>();
        // With autoRestart off, the game-over screen waits for RestartToCheckpoint.
        Set(over, "autoRestart", false);
        Frames(5);
        var start = bob.GetInitPos();
        // Bob is moved away and fired, so he fails the level far from the checkpoint.
        bob.transform.position = new Vector3(9, -3, 0);
        bob.FireBob();
        Seconds(6);
        Assert.Equal(RoomManager.RoomUI.levelFailed, Room);
        over.RestartToCheckpoint();
        Seconds(3.1f);
        // After 3.1 s he is back within 0.01 of his start.
        Assert.True(Vector3.Distance(start, bob.transform.position) < 0.01f);
        Seconds(2);
        Assert.Equal(RoomManager.RoomUI.levelGame, Room);
        Assert.False(Level.Instance.IsPauseLevel || bob.isBlocked);
        Assert.Equal(StageManager.RunFrom.revive, StageManager.GetInstance().currentRunFrom);
        // Continuing must not reload the scene.
        Assert.Equal(0, loads);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void The_firefly_hint_pauses_the_level_and_after_a_completed_video_unlocks_the_first_hidden_coin(bool videoFails)
    {
        IronSource.RewardedVideoShowFails = videoFails;
        var level = Play(Level5);
        var coin = LevelKit.Coin(new Vector3(1, 1, 0), ItemCoin.CoinColor.pink).GetComponent<ItemCoin>();
        // The coin is locked before it is listed, making it the hidden coin the hint should
        // reveal.
        coin.locked = true;
        LevelKit.List(coin.gameObject);
        var button = Ui<UI_FireflyButton>("firefly");
        Frames(2);
        button.PressFireflyButton();
        Seconds(1);
        Assert.True(level.IsPauseLevel);
        var panel = UnityEngine.Object.FindObjectOfType<FireflyPanelController>();
        panel.WatchVideoButton();
        Seconds(8);
        // Only a completed video unlocks and shows the coin; either way the level resumes and the
        // panel closes.
        Assert.Equal(videoFails, coin.locked);
        Assert.Equal(!videoFails, coin.isShowed);
        Assert.False(level.IsPauseLevel || panel.gameObject.activeSelf);
    }

    [Fact]
    public void The_ability_button_shows_Bobs_ability_and_uses_it_and_the_flip_button_turns_him()
    {
        Play(Level5);
        var bob = LevelKit.Bob(Vector3.zero);
        // The button object carries an Image and a graphics child with a SkeletonGraphic, and it
        // is expected to hide itself until Bob has an ability.
        var go = Make("ability", null, typeof(RectTransform), typeof(Image));
        Make("graphics", go.transform, typeof(RectTransform), typeof(SkeletonGraphic));
        var sprites = new[] { new Sprite(), new Sprite() };
        var button = Add<UI_AbilityButton>(go, ("abilitySprites", sprites));
        Frames(2);
        Assert.False(go.activeSelf);
        bob.abilityController.onStartChangeAbility("jump");
        Seconds(4);
        // The jump ability is expected to show sprites[1] and the jump skin.
        Assert.Same(sprites[1], go.GetComponent<Image>().sprite);
        Assert.Equal("jump", go.GetComponentInChildren<SkeletonGraphic>().Skeleton.Skin.Name);
        float y = bob.transform.position.y;
        button.UseAbility();
        // UseAbility should set the upward velocity to 7 at once, before any frame runs.
        Assert.Equal(7f, bob.rigid_circle.velocity.y);
        Frames(30);
        Assert.True(bob.transform.position.y > y + 1f);
        bool flipped = bob.isFlipped;
        Add<UI_FlipButton>(Make("flip")).PressFlipButton();
        Assert.NotEqual(flipped, bob.isFlipped);
    }

    [Theory]
    [InlineData(true, 25)]
    [InlineData(false, 0)]
    public void The_older_flying_coins_add_each_landed_coin_and_the_rest_to_the_wallet_when_a_coins_plate_is_there(bool plate, int added)
    {
        // With plate, a CoinsPlate is added to the same object as a WalletListener named
        // CoinsPlate.
        if (plate) Ui(typeof(CoinsPlate), Ui<WalletListener>("CoinsPlate").gameObject, new (string, object)[0], 0);
        var coins = Ui<FlyingCoins>("coins", null, ("coinPrefab", Make("coin")));
        int before = PlayerWallet.Wallet.coins, done = 0;
        coins.OnComplete += () => done++;
        coins.Init(25, coins.transform, 0.1f);
        Seconds(3);
        // With a plate all 25 coins reach the wallet; without one the wallet is unchanged.
        // OnComplete fires once in both cases.
        Assert.Equal((before + added, 1), (PlayerWallet.Wallet.coins, done));
        // Unity's overloaded == makes a destroyed object equal null. With a plate the flying coins
        // object is expected to destroy itself, and without one it stays.
        Assert.Equal(plate, coins == null);
    }

    [Fact]
    public void The_restart_button_reloads_the_level_from_the_pause_room_without_taking_a_heart()
    {
        var ui = Hud(Level5);
        var btn = Ui<UI_PauseButton>("pause", ui.transform, ("pauseRoomAnimation", ui.GetComponentInChildren<PauseUIAnimation>()));
        Frames(2);
        int hearts = PlayerWallet.Wallet.hearts;
        btn.PauseLevel();
        Seconds(1);
        Add<UI_RestartButton>(Make("restart", ui.transform)).RestartLevel();
        Seconds(2);
        // Restarting from pause should reload once, keep every heart and mark the run as a
        // restart.
        Assert.Equal((1, hearts, StageManager.RunFrom.restart), (loads, PlayerWallet.Wallet.hearts, StageManager.GetInstance().currentRunFrom));
    }
}
