/*
 * Drives the level map and its surrounding screens by building their object trees by hand, seeding
 * PlayerPrefs with saved JSON, pressing buttons or calling handlers, then stepping time with
 * Seconds and Frames before checking positions, sprites, saved strings and room state. StartMap
 * wires the full map scene and fills the fields that later asserts read, so map tests call it
 * first and look up their buttons only after it returns. Save, and the direct PlayerPrefs writes,
 * must come before StartMap so the map starts from that data. The smaller tests build only the one
 * component they check, on root objects with a null parent.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// xUnit makes a new instance for each test, so these fields and the sprite asset start fresh every
/// time.
/// </summary>
public class MapTests : Scene
{
    /// <summary>
    /// The same asset is handed to every map component as "mapSprites", so the asserts can compare
    /// a chosen sprite by reference against its field here.
    /// </summary>
    MapSprites sprites = ScriptableObject.CreateInstance<MapSprites>();
    UIMap map;
    /// <summary>
    /// Assigned inside Panel as a side effect; the chest test declares a local of the same name
    /// that hides this field.
    /// </summary>
    MapLevelLoadPanel panel;
    /// <summary>
    /// Set by StartMap to the live layer's containers; tests then find the built objects under them
    /// by name, such as "Level2" or "Branch3".
    /// </summary>
    Transform mainRoadRoot, branchesRoot, bob;
    ScrollRect scroller;

    /// <summary>
    /// Both forward to Make with the same arguments; N keeps the GameObject and T its transform,
    /// which is handy as a parent for further children.
    /// </summary>
    static GameObject N(string name, Transform parent, params Type[] c) => Make(name, parent, c);
    static Transform T(string name, Transform parent, params Type[] c) => Make(name, parent, c).transform;

    /// <summary>
    /// Builds the child layout that a level button expects: text, levelBase (whose sprite shows
    /// opened or closed), an elements group with star base, chest and three coin slots, and a
    /// hidden skeleton.
    /// </summary>
    GameObject LevelButton(string name, Transform parent, float x, float y = 0)
    {
        var b = N(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        b.transform.position = new Vector3(x, y);
        N("text", b.transform, typeof(Text), typeof(Shadow), typeof(Outline));
        N("levelBase", b.transform, typeof(Image));
        var el = T("elements", b.transform);
        N("starBase", el, typeof(Image)); N("chest", el, typeof(Image));
        var coins = T("coins", el);
        for (int i = 0; i < 3; i++) N("coin" + i, coins, typeof(Image));
        var g = N("graphics", b.transform, typeof(SkeletonGraphic));
        // The skeleton child is switched off before MapButton is added, so the button starts
        // without it showing.
        g.SetActive(false);
        Add<MapButton>(b, ("mapSprites", sprites), ("_graphics", g.GetComponent<SkeletonGraphic>()));
        return b;
    }

    /// <summary>
    /// A gate sits at height 3, and `stars` becomes its _starsForOpen; StartMap uses 3 for the
    /// Branch2 gate and 0 for the prototype.
    /// </summary>
    GameObject Gate(Transform parent, float x, int stars)
    {
        var g = N("gate", parent, typeof(RectTransform), typeof(Image), typeof(Button));
        g.transform.position = new Vector3(x, 3);
        // The gate's Text sits under an "elements" child, while the chest's Text below is a direct
        // child.
        N("Text", T("elements", g.transform), typeof(Text));
        var a = N("anim", g.transform, typeof(SkeletonGraphic));
        a.SetActive(false);
        Add<MapGate>(g, ("mapSprites", sprites), ("_animation", a.GetComponent<SkeletonGraphic>()), ("_starsForOpen", stars));
        return g;
    }

    GameObject Chest(Transform parent, float x)
    {
        var c = N("chest", parent, typeof(RectTransform), typeof(Image), typeof(Button));
        c.transform.position = new Vector3(x, 3);
        N("Text", c.transform, typeof(Text));
        // Unlike the button and gate skeletons, the chest's animation child is left active.
        var a = N("anim", c.transform, typeof(RectTransform), typeof(SkeletonGraphic));
        Add<MapChest>(c, ("mapSprites", sprites), ("_animation", a.GetComponent<SkeletonGraphic>()));
        return c;
    }

    /// <summary>
    /// Builds the start-level panel inactive; callers or a map tap activate it. The level panel
    /// test passes a null parent so it becomes a root object.
    /// </summary>
    MapLevelLoadPanel Panel(Transform parent)
    {
        var go = N("StartLevelPanel", parent, typeof(RectTransform), typeof(Image), typeof(UIAnimationBase));
        var coinsRoot = T("coins", go.transform);
        for (int i = 0; i < 3; i++) N("coin" + i, coinsRoot, typeof(Image));
        var chestSlot = T("chestSlot", go.transform);
        go.SetActive(false);
        // The assignment to the field happens in the return, so every call replaces the panel the
        // tests read.
        return panel = Add<MapLevelLoadPanel>(go, ("levelIndex", N("index", go.transform, typeof(Text)).GetComponent<Text>()),
            ("chest", N("chest", chestSlot)), ("star", N("star", go.transform)), ("timePlayLocker", N("locker", go.transform)),
            ("coinsRoot", coinsRoot), ("mapSprites", sprites), ("mainPanelImage", go.GetComponent<Image>()), ("timePanel", N("time", go.transform)),
            ("bob", N("bob", go.transform)), ("timePanelLockHint", N("hint", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>()));
    }

    /// <summary>
    /// Every public field of MapSprites typed Sprite gets its own new Sprite, so no two fields
    /// share a reference and Assert.Same can tell which one a component picked. Fields of other
    /// types stay as they are.
    /// </summary>
    public MapTests()
    {
        foreach (var f in typeof(MapSprites).GetFields()) if (f.FieldType == typeof(Sprite)) f.SetValue(sprites, new Sprite());
    }

    // The LevelsMap scene: the raster layer (Content: main road and branch templates, shot into RawImages) and the live layer (Scroll2) the map fills.
    UIMap StartMap(int stars = 0)
    {
        // The wallet is set before any map object exists, so a gate can compare its _starsForOpen
        // against this count when the map starts.
        PlayerWallet.SetStars(stars);
        var cam = N("Main Camera", null, typeof(Camera));
        // The tag is what Camera.main looks for.
        cam.tag = "MainCamera";
        var canvas = T("Canvas", null, typeof(RectTransform), typeof(Canvas));
        var scroll = T("Scroll", canvas);
        var content = T("Content", canvas, typeof(RectTransform));
        ((RectTransform)content).sizeDelta = new Vector2(2160, 1920);
        var mainRoad = T("MainRoad", content);
        // Three main road templates at x 0, 3 and 6. After start the tests find the built buttons
        // as Level1 to Level3 under mainRoadRoot, with Bob 0.3 above the latest one, e.g. (0, 0.3)
        // for level 1.
        var templates = new[] { LevelButton("1", mainRoad, 0), LevelButton("2", mainRoad, 3), LevelButton("3", mainRoad, 6) };
        var bonuses = T("Bonuses", content);
        var branch = T("Branch2", bonuses);
        // Branch2 hangs off template 2 and holds a gate at x 3.5, one level at (4, 3) and a chest
        // at x 5; the saved objects name it with rootLevelID 2.
        Add<MapBranchRoot>(branch.gameObject, ("mainRoadButton", templates[1].GetComponent<MapButton>()));
        Gate(branch, 3.5f, 3); LevelButton("b1", branch, 4, 3); Chest(branch, 5);
        var branch3 = T("Branch3", bonuses);
        // Branch3 hangs off template 3 with one level, which the pass test expects to get true
        // index 1 and root index 3.
        Add<MapBranchRoot>(branch3.gameObject, ("mainRoadButton", templates[2].GetComponent<MapButton>())); LevelButton("b1", branch3, 7, 3);
        // The live layer; its ScrollRect is kept so the gate test can read the scroll position.
        var scroll2 = T("Scroll2", canvas, typeof(ScrollRect));
        scroller = scroll2.GetComponent<ScrollRect>();
        var content2 = T("Content2", scroll2, typeof(RectTransform));
        mainRoadRoot = T("MainRoadRoot", content2);
        branchesRoot = T("BranchesRoot", content2);
        // Bob's skeleton gets the same setup as in the Bob movement test below.
        bob = T("Bob", content2, typeof(RectTransform), typeof(SkeletonGraphic));
        var bobSkin = bob.GetComponent<SkeletonGraphic>();
        bobSkin.Initialize(false);
        bobSkin.skeletonDataAsset.SetAnimation("Bob_jump_on_the_map2", 0.5f, ("move_bob", 0.2f));
        Add<BobSuitsControllerUI>(bob.gameObject, ("_animation", bobSkin));
        // The raw image starts inactive; after start the pass test expects three children under
        // contentForRaws, the third holding a RenderTexture.
        var raw = N("Raw", canvas, typeof(RectTransform), typeof(RawImage));
        raw.SetActive(false);
        // Prototypes for buttons, gates and chests are built under the canvas, passed to UIMap as
        // prefabs, and switched off.
        var proto = LevelButton("LevelButton", canvas, 0);
        var gateProto = Gate(canvas, 0, 0);
        var chestProto = Chest(canvas, 0);
        proto.SetActive(false); gateProto.SetActive(false); chestProto.SetActive(false);
        var panelGo = Panel(canvas).gameObject;
        var go = N("UIMap", canvas);
        // Unity defers Awake and OnEnable of components on an inactive object. Keeping UIMap's
        // object off while its neighbours and fields are added means none of them start until
        // every field is in place.
        go.SetActive(false);
        Add<MapTooltips>(go, ("hand", N("hand", T("HandRoot", canvas), typeof(SkeletonGraphic), typeof(CanvasGroup)).GetComponent<SkeletonGraphic>()));
        Add<MapBobController>(go, ("bobT", bob), ("_animation", bobSkin));
        map = Add<UIMap>(go, ("canvas", canvas.GetComponent<Canvas>()), ("scroll", scroll.gameObject), ("scroll2", scroll2.gameObject),
            ("raw", raw.GetComponent<RawImage>()), ("content", content), ("content2", content2), ("contentForRaws", T("Raws", canvas, typeof(RectTransform))),
            ("grid", N("Grid", canvas, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>()), ("camLoadingScreen", N("CamLoading", canvas)),
            ("mainRoadRoot", mainRoadRoot), ("mainRoad", mainRoad), ("bonuses", bonuses), ("branchesRoot", branchesRoot),
            ("buttonPrefab", proto), ("gatePrefab", gateProto), ("chestPrefab", chestProto), ("loadLevelPanel", panelGo),
            ("UIPanel", N("UIPanel", canvas)), ("interactableRoot", T("Interactable", canvas)), ("butterfliesRoot", T("Butterflies", canvas)),
            ("helpStart", T("HelpStart", content)), ("helpEnd", T("HelpEnd", content)), ("blockPanel", N("Block", canvas)));
        // helpStart stays at the origin and helpEnd is set to x 10. The gate test's expected
        // scroll of 0.3 matches level 2's x of 3 on this 0 to 10 span.
        map.helpEnd.position = new Vector3(10, 0);
        go.SetActive(true);
        // One second lets the map finish starting before the caller checks anything.
        Seconds(1);
        return map;
    }

    // Levels as the game saves them: "root-index:state" each.
    static void Save(string levels, string latest = null)
    {
        var data = new List<string>();
        // Each space-separated item becomes one entry with id "root-index", no found coins and the
        // given state. For example, "0-1:2 0-2:2" gives ids "0-1" and "0-2", both with state 2.
        foreach (var l in levels.Split(' '))
            data.Add("{\"id\":\"" + l.Split(':')[0] + "\",\"foundCoins\":[],\"state\":" + l.Split(':')[1] + "}");
        PlayerPrefs.SetString("SavedLevels", "{\"levelsData\":[" + string.Join(",", data) + "]}");
        // The latest-level JSON is stored as given, and only when passed.
        if (latest != null) PlayerPrefs.SetString("theLatestLevel", latest);
    }

    /// <summary>
    /// Finds a child by path and returns its MapButton; a path that matches nothing leaves Find
    /// with null, and the GetComponent call then throws.
    /// </summary>
    MapButton Btn(Transform root, string path) => root.Find(path).GetComponent<MapButton>();

    [Fact]
    public void Catalogue_finds_levels_by_index_and_name_and_keeps_the_latest()
    {
        // The catalogue is a single object: the static instance is the one found in the scene.
        var list = MapList.instance;
        Assert.Same(list, Object.FindObjectOfType<MapList>());
        // Lookups take (trueIndex, rootIndex): root 0 is the main road, so (2, 0) is Level_2,
        // while (1, 2) is the first level of the branch off level 2.
        Assert.Equal("Level_2", list.GetMapInfoByIndex(2, 0).sceneName);
        Assert.Equal("Level_2_1", list.GetMapInfoByIndex(1, 2).sceneName);
        Assert.Equal(3, list.GetMapInfoByName("Level_3").trueIndex);
        // An unknown index still yields an entry carrying trueIndex 9, with a null or empty scene
        // name.
        Assert.Equal((9, ""), (list.GetMapInfoByIndex(9, 0).trueIndex, list.GetMapInfoByIndex(9, 0).sceneName ?? ""));
        list.SetTheLatestLevel(list.GetMapInfoByIndex(1, 2));
        var latest = list.GetTheLatestLevel();
        // A latest level with a non-zero root reads back with road type BRANCH.
        Assert.Equal((1, 2, MapList.MapRoadType.BRANCH), (latest.trueIndex, latest.rootIndex, latest.roadType));
    }

    [Fact]
    public void Map_opens_the_next_level_after_a_pass_then_a_tap_and_play_load_it()
    {
        // Level 1 saved with state 2 and set as latest; on start the map makes level 2 AVAILABLE
        // with the opened sprite, while level 3 keeps the closed one.
        Save("0-1:2", "{\"trueIndex\":1,\"rootIndex\":0}");
        StartMap();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(LevelSaveManager.LevelState.AVAILABLE, LevelSaveManager.GetLevelData(2, 0).state);
        var level2 = Btn(mainRoadRoot, "Level2");
        Assert.Same(sprites.levelOpened, level2.transform.Find("levelBase").GetComponent<Image>().sprite);
        Assert.Same(sprites.levelClosed, Btn(mainRoadRoot, "Level3").transform.Find("levelBase").GetComponent<Image>().sprite);
        Assert.Equal(new Vector3(0, 0.3f), bob.position);
        Assert.Equal(3, map.contentForRaws.childCount);
        Assert.Equal((1, 3), (branchesRoot.Find("Branch3").GetComponentInChildren<MapButton>().TrueIndex, branchesRoot.Find("Branch3").GetComponentInChildren<MapButton>().RootIndex));
        Assert.IsType<RenderTexture>(map.contentForRaws.GetChild(2).GetComponent<RawImage>().texture);

        // Tapping level 2 moves Bob to 0.3 above it, opens the panel showing "2" and makes level 2
        // the latest.
        level2.GetComponent<Button>().onClick.Invoke();
        Seconds(3);
        Assert.Equal(level2.transform.position + Vector3.up * 0.3f, bob.position);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("2", panel.levelIndex.text);
        Assert.Equal(2, MapList.instance.GetTheLatestLevel().trueIndex);

        // Loading from the panel's level switches the active scene to Level_2 and records that the
        // run came from the map.
        map.LoadCurrent(0);
        Seconds(3);
        Assert.Equal("Level_2", SceneManager.GetActiveScene().name);
        Assert.Equal(2, StageManager.GetInstance().GetCurrentMapInfo().trueIndex);
        Assert.Equal(StageManager.RunFrom.map, StageManager.GetInstance().currentRunFrom);
    }

    /// <summary>
    /// True when the named window under the modal root is active.
    /// </summary>
    static bool Window(string type) => ModalWindows.instance.transform.Find("Root/" + type).gameObject.activeSelf;
    /// <summary>
    /// The raw JSON the map saves for its gates and chests, searched by substring below.
    /// </summary>
    static string SavedObjects => PlayerPrefs.GetString("SavedMapObjects");

    [Fact]
    public void Gate_opens_with_enough_stars_and_its_state_is_saved()
    {
        // Levels 1 and 2 are saved as passed and the wallet holds 3 stars, matching the gate's 3.
        // The gate is AVAILABLE and already saved with state 1 at start, before any tap.
        Save("0-1:2 0-2:2", "{\"trueIndex\":2,\"rootIndex\":0}");
        StartMap(3);
        var gate = branchesRoot.GetComponentInChildren<MapGate>();
        Assert.Equal(MapObjectsManager.MapObjectState.AVAILABLE, gate.State);
        Assert.Equal(0.3f, scroller.normalizedPosition.x, 3);
        Assert.Contains("{\"mapObjectType\":1,\"rootLevelID\":2,\"state\":1}", SavedObjects);

        // After the tap and the opening time, the gate shows the opened sprite, is saved with
        // state 2, and the first level of branch 2 becomes AVAILABLE.
        gate.GetComponent<Button>().onClick.Invoke();
        Seconds(1.5f);
        Assert.Same(sprites.gateOpened, gate.GetComponent<Image>().sprite);
        Assert.Contains("{\"mapObjectType\":1,\"rootLevelID\":2,\"state\":2}", SavedObjects);
        Assert.Equal(LevelSaveManager.LevelState.AVAILABLE, LevelSaveManager.GetLevelData(1, 2).state);
    }

    [Fact]
    public void Gate_answers_without_stars_or_with_its_root_level_not_passed()
    {
        // Only level 1 is saved, with state 1, and 2 stars are fewer than the gate's 3, so the tap
        // shows the common window with the "noCrowns" term.
        Save("0-1:1");
        StartMap(2);
        var gate = branchesRoot.GetComponentInChildren<MapGate>();
        gate.GetComponent<Button>().onClick.Invoke();
        Frames(2);
        Assert.True(Window("commonWindow"));
        Assert.Equal("noCrowns", ModalWindows.instance.transform.Find("Root/commonWindow/panel/Message").GetComponent<I2.Loc.Localize>().Term);

        // With enough stars the gate still stays CLOSED because its root level 2 is not passed,
        // and the window names that level as " 2 ".
        PlayerWallet.SetStars(3);
        gate.GetComponent<Button>().onClick.Invoke();
        Seconds(1.5f);
        Assert.Equal(MapObjectsManager.MapObjectState.CLOSED, gate.State);
        Assert.Equal(" 2 ", ModalWindows.instance.transform.Find("Root/needToPassLevel/panel/Number").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    /// <summary>
    /// The simple reward pays chestOnMapReward once; the video reward pays it twice.
    /// </summary>
    [Theory, InlineData(false, 1), InlineData(true, 2)]
    public void Chest_unlocked_by_its_branch_gives_its_coins_into_the_wallet(bool video, int times)
    {
        // Main road levels 1 and 2 and the branch level 2-1 are passed, and the Branch2 gate is
        // saved as opened (type 1, state 2), so the chest starts AVAILABLE.
        Save("0-1:2 0-2:2 2-1:2", "{\"trueIndex\":1,\"rootIndex\":2,\"roadType\":1}");
        PlayerPrefs.SetString("SavedMapObjects", "{\"data\":[{\"mapObjectType\":1,\"rootLevelID\":2,\"state\":2}]}");
        StartMap();
        var chest = branchesRoot.GetComponentInChildren<MapChest>();
        Assert.Equal(MapObjectsManager.MapObjectState.AVAILABLE, chest.State);
        int coins = PlayerWallet.Wallet.coins;

        chest.GetComponent<Button>().onClick.Invoke();
        Seconds(3);
        var panel = Object.FindObjectOfType<MapChestPanel>();
        if (video) panel.VideoRewardButton(); else panel.SimpleRewardButton();
        Seconds(video ? 6 : 4);
        Assert.Equal(coins + times * Consts.Instance.consts.chestOnMapReward, PlayerWallet.Wallet.coins);
        // Unity's == reports a destroyed object as null even though the C# reference remains, so
        // this checks that the panel was destroyed.
        Assert.True(panel == null);
        // Once rewarded, the chest is saved as type 2 with state 2 under root 2.
        Assert.Contains("{\"mapObjectType\":2,\"rootLevelID\":2,\"state\":2}", SavedObjects);
    }

    /// <summary>
    /// With savedAgo below zero no timer is saved; otherwise the "jar" timer is saved as started
    /// savedAgo seconds ago. The prize pays 50 coins and restores after 600 seconds.
    /// </summary>
    VideoPrize Prize(double savedAgo = -1)
    {
        if (savedAgo >= 0) TimeManager.SaveTimer(TimeManager.Now() - savedAgo, "jar");
        var go = N("Jar", null, typeof(RectTransform));
        var img = N("image", go.transform, typeof(RectTransform), typeof(Image));
        var text = N("text", T("timer", go.transform), typeof(Text));
        return Add<VideoPrize>(go, ("image", img.GetComponent<Image>()), ("videoSign", N("sign", img.transform, typeof(RectTransform))),
            ("timerText", text.GetComponent<Text>()), ("id", "jar"), ("coins", 50), ("timeToRestore", 600), ("mapSprites", sprites), ("mySkin", VideoPrize.Skin.JAR));
    }

    [Fact]
    public void Video_prize_gives_its_gold_after_a_watched_video_then_cools_down()
    {
        var prize = Prize();
        Assert.Equal(VideoPrize.State.available, prize.state);
        int coins = PlayerWallet.Wallet.coins;
        prize.ShowAd();
        Seconds(6);
        Assert.Equal(coins + 50, PlayerWallet.Wallet.coins);
        Assert.Equal(VideoPrize.State.closed, prize.state);
        // Right after the reward nearly the whole 600 seconds remain. For example, 596 left shows
        // as 9:56, which is why the text starts with "9:5".
        Assert.InRange(TimeManager.GetRestTime(TimeManager.LoadTimer("jar"), 600), 590, 600);
        Assert.StartsWith("9:5", prize.transform.Find("timer/text").GetComponent<Text>().text);
        Assert.Null(Object.FindObjectOfType<MapVideoPrizePanel>());
    }

    [Fact]
    public void Video_prize_gives_nothing_for_a_failed_video_nor_while_cooling_down()
    {
        // With this flag on, the video fails to show; the prize must then pay nothing and stay
        // available.
        IronSource.RewardedVideoShowFails = true;
        var prize = Prize();
        int coins = PlayerWallet.Wallet.coins;
        prize.ShowAd();
        Seconds(6);
        Assert.Equal(coins, PlayerWallet.Wallet.coins);
        Assert.Equal(VideoPrize.State.available, prize.state);
        Assert.Null(Object.FindObjectOfType<MapVideoPrizePanel>());

        IronSource.RewardedVideoShowFails = false;
        // A timer saved 30 seconds ago leaves the prize closed, and ShowAd then pays nothing. A
        // timer saved the full 600 seconds ago makes it available again.
        var cooling = Prize(30);
        Assert.Equal(VideoPrize.State.closed, cooling.state);
        cooling.ShowAd();
        Seconds(3);
        Assert.Equal(coins, PlayerWallet.Wallet.coins);
        Assert.Equal(VideoPrize.State.available, Prize(600).state);
    }

    [Fact]
    public void Level_panel_shows_the_saved_coins_chest_star_and_time_lock()
    {
        // Level 2 is saved as passed, with foundCoins [2,0] and its chest found.
        PlayerPrefs.SetString("SavedLevels", "{\"levelsData\":[{\"id\":\"0-2\",\"foundCoins\":[2,0],\"foundChest\":true,\"state\":2}]}");
        LevelSaveManager.LoadLevels();
        // Setting the info puts the room manager into the start-level panel room.
        Panel(null).SetInfo(MapList.instance.GetMapInfoByIndex(2, 0));
        panel.gameObject.SetActive(true);
        Assert.Equal(RoomManager.RoomUI.startLevelPanel, RoomManager.Instance.CurrentRoom.roomUI);
        Assert.Equal("2", panel.levelIndex.text);
        // Coin slots 0 and 2 show the green and big blue sprites, and slot 1 is hidden.
        Assert.Same(sprites.GetCoinSpriteByColor(ItemCoin.CoinColor.green, true), panel.coinsRoot.GetChild(0).GetComponent<Image>().sprite);
        Assert.Same(sprites.coinBlueBig, panel.coinsRoot.GetChild(2).GetComponent<Image>().sprite);
        Assert.False(panel.coinsRoot.GetChild(1).gameObject.activeSelf);
        Assert.True(panel.chest.activeSelf);
        Assert.False(panel.star.activeSelf);
        Assert.False(panel.timePlayLocker.activeSelf);
        Assert.True(panel.timePanel.activeSelf);

        // The lock hint is fully visible after two seconds and gone again by five.
        panel.OnTimeModeLockerClick();
        Seconds(2);
        Assert.Equal(1f, panel.timePanelLockHint.alpha);
        Seconds(3);
        Assert.Equal(0f, panel.timePanelLockHint.alpha);

        // Level 1 has no saved data here, so the time locker and Bob show, while the chest and
        // time panel are hidden.
        panel.SetInfo(MapList.instance.GetMapInfoByIndex(1, 0));
        Assert.True(panel.timePlayLocker.activeSelf && panel.bob.activeSelf);
        Assert.False(panel.chest.activeSelf);
        Assert.False(panel.timePanel.activeSelf);
    }

    [Fact]
    public void Map_bob_turns_to_a_target_behind_him_jumps_and_lands()
    {
        var bobGo = N("Bob", null, typeof(SkeletonGraphic));
        var skin = bobGo.GetComponent<SkeletonGraphic>();
        skin.Initialize(false);
        skin.skeletonDataAsset.SetAnimation("Bob_jump_on_the_map2", 0.5f, ("move_bob", 0.2f));
        Add<BobSuitsControllerUI>(bobGo, ("_animation", skin));
        var mb = Add<MapBobController>(N("MapBob", null), ("bobT", bobGo.transform), ("_animation", skin));
        // Bob starts at x 6 and the target (0, 1) lies to his left, so he is flipped while still
        // on the way.
        mb.SetBobToPos(new Vector3(6, 0));
        int reached = 0;
        mb.OnBobReachedTarget += () => reached++;
        mb.MoveBobTo(new Vector3(0, 1));
        Seconds(1.5f);
        Assert.True(skin.Skeleton.FlipX);
        Assert.Equal(0, reached);
        // He lands 0.3 above the target, and the reached event fires exactly once.
        Seconds(3);
        Assert.Equal(new Vector3(0, 1.3f), bobGo.transform.position);
        Assert.Equal(1, reached);
    }

    [Fact]
    public void Map_shows_the_no_hearts_window_when_a_failed_level_sent_the_player_and_ignores_closed_or_unknown_levels()
    {
        // The flag is set on StageManager before the map starts; the map must show the no-hearts
        // window once and clear the flag.
        Set(StageManager.GetInstance(), "showNoHeartPanel", true);
        // The latest level saved is index 9, which has no level, so the map falls back to level 1.
        Save("0-1:1", "{\"trueIndex\":9,\"rootIndex\":0}");
        StartMap();
        Assert.Equal(1, MapList.instance.GetTheLatestLevel().trueIndex);
        Frames(2);
        Assert.True(Window("nohearts"));
        Assert.False(Get<bool>(StageManager.GetInstance(), "showNoHeartPanel"));
        // Confirming the window opens the shop.
        ModalWindows.instance.transform.Find("Root/nohearts").GetComponent<ModalWindow>().ButtonYes();
        Seconds(1);
        Assert.True(Object.FindObjectOfType<ShopController>().gameObject.activeSelf);

        // Level 3 is closed, so a tap neither moves Bob from level 1 nor opens the panel.
        Btn(mainRoadRoot, "Level3").GetComponent<Button>().onClick.Invoke();
        Seconds(3);
        Assert.Equal(new Vector3(0, 0.3f), bob.position);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void Tutorial_hand_starts_hidden_and_fades_out_on_hide()
    {
        // The hand's root must be inactive after the first frame.
        var hand = N("hand", T("handRoot", null), typeof(SkeletonGraphic), typeof(CanvasGroup));
        var tips = Add<MapTooltips>(N("UIMap", null), ("hand", hand.GetComponent<SkeletonGraphic>()));
        Frames(1);
        Assert.False(hand.transform.parent.gameObject.activeSelf);
        hand.transform.parent.gameObject.SetActive(true);
        // Hide fades the hand's alpha to partway by 0.25 seconds, then to 0 with its root switched
        // off by 0.75 seconds.
        tips.Hide();
        Seconds(0.25f);
        Assert.InRange(hand.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
        Seconds(0.5f);
        Assert.Equal(0f, hand.GetComponent<CanvasGroup>().alpha);
        Assert.False(hand.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void Tutorial_hand_shows_at_the_next_level_after_the_idle_time_and_hides_on_a_press()
    {
        // After level 1 is passed, the hand stays hidden for the first two seconds of idle time,
        // then shows over level 2 at full alpha.
        Save("0-1:2", "{\"trueIndex\":1,\"rootIndex\":0}");
        StartMap();
        var handRoot = map.GetComponent<MapTooltips>().hand.transform.parent;
        Seconds(2);
        Assert.False(handRoot.gameObject.activeSelf);
        Seconds(2);
        Assert.True(handRoot.gameObject.activeSelf);
        Assert.Equal(Btn(mainRoadRoot, "Level2").transform.position, handRoot.position);
        Assert.Equal(1f, handRoot.GetComponentInChildren<CanvasGroup>().alpha);

        // Pressing level 2 hides the hand within a second.
        Btn(mainRoadRoot, "Level2").GetComponent<Button>().onClick.Invoke();
        Seconds(1);
        Assert.False(handRoot.gameObject.activeSelf);
    }

    [Fact]
    public void Butterfly_flies_off_on_a_tap_and_is_gone()
    {
        var go = N("Butterfly", null, typeof(Button), typeof(SkeletonGraphic));
        var bf = Add<MapButterfly>(go, ("_animation", go.GetComponent<SkeletonGraphic>()));
        // The click listener is added here by hand, so the tap reaches OnClick.
        go.GetComponent<Button>().onClick.AddListener(bf.OnClick);
        Frames(1);
        go.GetComponent<Button>().onClick.Invoke();
        // The tap disables the button at once and starts an animation whose name begins with "fly"
        // on track 0; by 1.2 seconds the object is destroyed.
        Assert.False(go.GetComponent<Button>().enabled);
        Assert.StartsWith("fly", bf._animation.AnimationState.GetCurrent(0).Animation.Name);
        Seconds(1.2f);
        Assert.True(go == null);
    }

    [Fact]
    public void Camera_follows_bob_within_the_bounds_and_pans_with_two_fingers()
    {
        var bobGo = N("Bob", null);
        // Bob at x 25 is past the horizontal bound of 20, so the camera stops at x 20, while y 2
        // lies inside the vertical 0 to 5 and is kept.
        bobGo.transform.position = new Vector3(25, 2);
        var cam = N("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        Add<CameraFingersMovement>(cam, ("Horizontal", new Vector2(0, 20)), ("Vertical", new Vector2(0, 5)), ("MoveHorizontal", true));
        Frames(2);
        Assert.Equal(new Vector3(20, 2), cam.transform.position);

        bobGo.transform.position = new Vector3(10, 2);
        Frames(1);
        // Two fingers both drag 400 pixels to the right in four steps; the camera should end a
        // little left of Bob's new x of 10, between 8 and 9.9, with y unchanged.
        Lean.Touch.LeanTouch.SimulateDown(0, new Vector2(400, 900));
        Lean.Touch.LeanTouch.SimulateDown(1, new Vector2(600, 900));
        for (int x = 1; x <= 4; x++) { Lean.Touch.LeanTouch.SimulateMove(0, new Vector2(400 + 100 * x, 900)); Lean.Touch.LeanTouch.SimulateMove(1, new Vector2(600 + 100 * x, 900)); }
        Frames(10);
        Assert.InRange(cam.transform.position.x, 8f, 9.9f);
        Assert.Equal(2f, cam.transform.position.y);

        // Following Bob at x 10 with a horizontal bound of 0 to 5 clamps this camera to x 5 after
        // one frame.
        var smooth = Add<CameraSmoothMovement>(N("Cam2", null, typeof(Camera)), ("target", bobGo.transform), ("Horizontal", new Vector2(0, 5)));
        Frames(1);
        Assert.Equal(5f, smooth.transform.position.x);
    }

    [Fact]
    public void Camera_resizer_fits_the_minimum_width()
    {
        N("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        // A minimum width of 1080 pixels at 100 per unit is 10.8 units, or 5.4 half-width; the
        // expected 9.6 is what that gives when the screen's width-to-height ratio is 0.5625.
        Add<CameraResizer>(N("Resizer", null), ("minWidth", 1080f), ("pixelsPerUnit", 100f));
        Frames(1);
        Assert.Equal(9.6f, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void Legacy_level_select_loads_its_scene_after_the_delay()
    {
        var overlay = N("Overlay", null);
        overlay.SetActive(false);
        var ui = Add<UI_LevelsMap>(N("UI", null), ("ui_overlay", overlay));
        // The click shows the overlay at once, but the scene changes only between 0.3 and 0.8
        // seconds later.
        ui.LevelBtn_Click("Level_3");
        Assert.True(overlay.activeSelf);
        Seconds(0.3f);
        Assert.NotEqual("Level_3", SceneManager.GetActiveScene().name);
        Seconds(0.5f);
        Assert.Equal("Level_3", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Rooms_open_and_close_with_their_animations_and_history()
    {
        var rm = RoomManager.Instance;
        var changes = new List<RoomManager.RoomUI>();
        // Records every change of current room, and the log callback collects each message ending
        // in "Banner".
        rm.onChangeCurrentRoom += changes.Add;
        var banner = new List<string>();
        Application.RegisterLogCallback((m, st, t) => { if (m.EndsWith("Banner")) banner.Add(m); });
        rm.SetCurrentRoomUI(RoomManager.RoomUI.map);
        var panelGo = N("Panel", null, typeof(CanvasGroup));
        var anim = Add<AlphaOffUIAnimation>(panelGo, ("canvasGroup", panelGo.GetComponent<CanvasGroup>()), ("blockPanel", N("Block", null)));
        // Opening the firefly panel over the map fades it in and puts two rooms in the history.
        rm.OpenNewRoom(new RoomManager.RoomUIAnimation(RoomManager.RoomUI.fireflyPanel, anim), null, null);
        Seconds(0.5f);
        Assert.Equal(1f, anim.canvasGroup.alpha);
        Assert.Equal(RoomManager.RoomUI.fireflyPanel, rm.CurrentRoom.roomUI);
        Assert.Equal(2, rm.roomsHistory.Count);

        // Closing returns to the map, so the changes run map, firefly panel, map, and the banner
        // is shown, hidden and shown again.
        rm.CloseRoom(RoomManager.RoomUI.fireflyPanel, null);
        Seconds(0.5f);
        Assert.Equal(0f, anim.canvasGroup.alpha);
        Assert.Equal(RoomManager.RoomUI.map, rm.CurrentRoom.roomUI);
        Assert.Equal(new[] { RoomManager.RoomUI.map, RoomManager.RoomUI.fireflyPanel, RoomManager.RoomUI.map }, changes);
        Assert.Equal(new[] { "ShowBanner", "HideBanner", "ShowBanner" }, banner);

        rm.OpenShop(ShopController.ShopMode.moreHearts);
        // The shop's canvas sorts above the rooms beneath it: 300 plus the history count.
        Assert.Equal(300 + rm.roomsHistory.Count, Object.FindObjectOfType<ShopController>().GetComponent<Canvas>().sortingOrder);
        // Loading the map scene empties the history and hides the overlay.
        SceneManager.LoadScene("LevelsMap");
        Assert.Empty(rm.roomsHistory);
        Assert.False(UI_Overlay.Instance.gameObject.activeSelf);
        rm.RemoveRoomUIFromHistory(RoomManager.RoomUI.shop);
        rm.SetCurrentRoomUI(RoomManager.RoomUI.shop);
        bool shown = false;
        // Closing a shop that is current but not in the history still runs the callback.
        rm.CloseRoom(RoomManager.RoomUI.shop, null, () => shown = true);
        Assert.True(shown);
        Assert.Empty(rm.roomsHistory);
    }

    [Fact]
    public void Escape_closes_the_current_room_and_quits_from_the_main_menu()
    {
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.map);
        // Each room is opened from the map, given two seconds, then closed with Escape. Its screen
        // must be off and the map current again before the next room opens.
        foreach (var room in new[] { RoomManager.Rooms.dressingRoom, RoomManager.Rooms.roulette, RoomManager.Rooms.shopCoins })
        {
            RoomManager.Instance.OpenRoom(room);
            Seconds(2);
            var screen = Object.FindObjectOfType<EscapeListener>().gameObject;
            Input.PressKey(KeyCode.Escape);
            Seconds(3);
            Assert.False(screen.activeSelf);
            Assert.Equal(RoomManager.RoomUI.map, RoomManager.Instance.CurrentRoom.roomUI);
        }
        // Escape in the main menu quits the application, counted once.
        RoomManager.Instance.OpenRoom(RoomManager.Rooms.mainMenu);
        Frames(1);
        Input.PressKey(KeyCode.Escape);
        Frames(2);
        Assert.Equal(1, Application.QuitCalls);
    }

    [Fact]
    public void Map_buttons_open_the_roulette_the_dressing_room_and_the_main_menu_behind_the_curtains()
    {
        var hud = N("Hud", null);
        // Objects in toHide are hidden while the dressing room is open and shown again by its
        // onClose.
        var buttons = Add<UIMapButtons>(N("MapButtons", null), ("toHide", new[] { hud }));
        buttons.RouletteButton();
        Seconds(3);
        Assert.Equal(RoomManager.RoomUI.roulette, RoomManager.Instance.CurrentRoom.roomUI);
        Assert.True(Object.FindObjectOfType<UIRoulette>().gameObject.activeSelf);
        buttons.OpenDressingRoom();
        Seconds(3);
        Assert.Equal(RoomManager.RoomUI.dressingRoom, RoomManager.Instance.CurrentRoom.roomUI);
        Assert.True(RoomManager.Instance.dRoom.gameObject.activeSelf);
        Assert.False(hud.activeSelf);
        RoomManager.Instance.dRoom.onClose();
        Assert.True(hud.activeSelf);
        // Back leads to the main menu room, which loads the main menu.
        buttons.BackButton();
        Seconds(3);
        Assert.Equal(RoomManager.RoomUI.mainMenu, RoomManager.Instance.CurrentRoom.roomUI);
        Assert.NotNull(Object.FindObjectOfType<UI_MainMenu>());
    }
}
