// The start: does the host's (Unity's) part. It builds what the first scene holds, runs frames and
// prints what the game logs; then it builds one level as its scene holds it and plays it to the end.
using System;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public static class Program
{
    public static void Main()
    {
        Debug.Log("== boot ==");
        // the boot scene's InitGame, its Google Analytics object set as the scene sets it
        var boot = new GameObject("InitGame");
        // The object is inactive while the component is added and its field is set, so InitGame's
        // Awake runs only when it is switched on, with the field already set.
        boot.SetActive(false);
        boot.AddComponent<InitGame>().googleAnalytics = new GameObject("GAv4").AddComponent<GoogleAnalyticsV4>();
        boot.SetActive(true);
        // Each Run frame is 1/60 s, so 120 frames are two seconds of game time.
        Run(120);

        Debug.Log("== map ==");
        // Registers the builders that lay out each named scene when it loads.
        Host.Scenes["LevelsMap"] = BuildMap;
        Host.Scenes["Level_1"] = BuildLevel;
        // what the main menu's start button does (UI_MainMenu.NewGameBtn_Click)
        LoadingManager.Instance.LoadLevel("LevelsMap");
        // Steps up to 600 frames (ten seconds) and stops as soon as a UIMap exists.
        for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<UIMap>() == null; i++) Host.Step(1f / 60f);
        var map = UnityEngine.Object.FindObjectOfType<UIMap>();
        // A map that never appears ends the run here.
        if (map == null) { Debug.LogError("the map did not load"); return; }
        Run(120);
        var latest = MapList.instance.GetTheLatestLevel();
        Debug.Log("latest level: " + latest.rootIndex + "." + latest.trueIndex);
        // Lists the buttons under the live layer's road root, each with its saved state.
        foreach (var b in map.mainRoadRoot.GetComponentsInChildren<MapButton>())
            Debug.Log("button " + b.name + ": " + LevelSaveManager.GetLevelData(b.TrueIndex, b.RootIndex).state);
        Debug.Log("== tap level 1 ==");
        // Invoking onClick runs the button's listeners directly, as a tap would.
        map.mainRoadRoot.Find("Level1").GetComponent<Button>().onClick.Invoke();
        Run(180);
        Debug.Log("level panel open: " + map.loadLevelPanel.activeSelf + ", level " + map.loadLevelPanel.GetComponent<MapLevelLoadPanel>().levelIndex.text);
        Debug.Log("== play ==");
        // This runs the listener added in BuildMap, map.LoadCurrent(0).
        map.loadLevelPanel.transform.Find("play").GetComponent<Button>().onClick.Invoke();
        Debug.Log("== level ==");
        // Level.Instance is set in Level's Awake, so this waits up to ten seconds for the level
        // scene to be built.
        for (int i = 0; i < 600 && Level.Instance == null; i++) Host.Step(1f / 60f);
        if (Level.Instance == null) { Debug.LogError("the level did not load"); return; }

        bool completed = false;
        // Subscribed before any level frame runs, so a completion raised during the steps below is
        // not missed. Level raises it at most once until a checkpoint restart.
        Level.Instance.OnLevelCompleteEvent += (s, e) => completed = true;
        Run(3);
        var coin = UnityEngine.Object.FindObjectOfType<ItemCoin>();
        Debug.Log("== tap the coin ==");
        // The tap is skipped when the level holds no coin.
        if (coin != null) LeanTouch.SimulateTapAtWorld(coin.transform.position);
        Run(3);
        Debug.Log("== tap Bob ==");
        LeanTouch.SimulateTapAtWorld(BobController.instance.transform.position);
        Run(3);
        Debug.Log("Bob: " + BobController.instance.bob_animation.AnimationName);
        // Up to 1200 frames (20 s) for Bob to reach the end. The loop stops on the first frame
        // after completion.
        for (int i = 0; i < 1200 && !completed; i++) Host.Step(1f / 60f);
        Debug.Log(completed ? "== level complete ==" : "== level not complete ==");
        Debug.Log("SavedLevels: " + PlayerPrefs.GetString("SavedLevels"));
        foreach (var e in GoogleAnalyticsV4.LoggedEvents) Debug.Log("analytics: " + e.Category + " " + e.Action);
        Debug.Log("== end ==");
    }

    static void Run(int frames)
    {
        // Fixed 1/60 s steps. A count of zero or less steps nothing.
        for (int i = 0; i < frames; i++) Host.Step(1f / 60f);
    }

    // What the LevelsMap scene holds: the raster layer (Content: the main road's buttons, shot into RawImages),
    // the live layer (Scroll2) the map fills, the prototypes, the level panel with its "play" button, and UIMap.
    static void BuildMap()
    {
        var sprites = ScriptableObject.CreateInstance<MapSprites>();
        // Every public field of type Sprite gets a new Sprite; fields of other types are left as
        // they are.
        foreach (var f in typeof(MapSprites).GetFields()) if (f.FieldType == typeof(Sprite)) f.SetValue(sprites, new Sprite());
        // The MainCamera tag is what Camera.main looks up.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // A null parent leaves the canvas at the scene root.
        var canvas = Child("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
        var scroll = Child("Scroll", canvas);
        var content = Child("Content", canvas, typeof(RectTransform)).transform;
        ((RectTransform)content).sizeDelta = new Vector2(2160, 1920);
        var mainRoad = Child("MainRoad", content).transform;
        // Three raster buttons named "1" to "3", placed at x 0, 3 and 6.
        for (int i = 0; i < 3; i++) MapButton((i + 1).ToString(), mainRoad, 3 * i, sprites);
        var scroll2 = Child("Scroll2", canvas, typeof(ScrollRect));
        var content2 = Child("Content2", scroll2.transform, typeof(RectTransform)).transform;
        var bob = Child("Bob", content2, typeof(RectTransform), typeof(SkeletonGraphic));
        var bobSkin = bob.GetComponent<SkeletonGraphic>();
        bobSkin.Initialize(false);
        bobSkin.skeletonDataAsset.SetAnimation("Bob_jump_on_the_map2", 0.5f, ("move_bob", 0.2f));
        // Add sets the field before BobSuitsControllerUI's Awake.
        Add<BobSuitsControllerUI>(bob, ("_animation", bobSkin));
        var raw = Child("Raw", canvas, typeof(RectTransform), typeof(RawImage));
        raw.SetActive(false);
        // The prototypes are active while their components are added, so their Awake has run
        // before they are switched off below.
        var proto = MapButton("LevelButton", canvas, 0, sprites);
        var gate = Child("gate", canvas, typeof(RectTransform), typeof(Image), typeof(Button));
        Child("Text", Child("elements", gate.transform).transform, typeof(Text));
        var gateAnim = Child("anim", gate.transform, typeof(SkeletonGraphic));
        gateAnim.SetActive(false);
        Add<MapGate>(gate, ("mapSprites", sprites), ("_animation", gateAnim.GetComponent<SkeletonGraphic>()));
        var chest = Child("chest", canvas, typeof(RectTransform), typeof(Image), typeof(Button));
        Child("Text", chest.transform, typeof(Text));
        var chestAnim = Child("anim", chest.transform, typeof(RectTransform), typeof(SkeletonGraphic));
        Add<MapChest>(chest, ("mapSprites", sprites), ("_animation", chestAnim.GetComponent<SkeletonGraphic>()));
        proto.SetActive(false); gate.SetActive(false); chest.SetActive(false);
        var panel = Child("StartLevelPanel", canvas, typeof(RectTransform), typeof(Image), typeof(ScaleUIAnimation));
        panel.GetComponent<ScaleUIAnimation>().panel = (RectTransform)panel.transform;
        var coinsRoot = Child("coins", panel.transform).transform;
        for (int i = 0; i < 3; i++) Child("coin" + i, coinsRoot, typeof(Image));
        var play = Child("play", panel.transform, typeof(Button)).GetComponent<Button>();
        // The panel is inactive, so Add leaves it inactive and MapLevelLoadPanel's Awake waits
        // until the panel is first shown.
        panel.SetActive(false);
        Add<MapLevelLoadPanel>(panel, ("levelIndex", Child("index", panel.transform, typeof(Text)).GetComponent<Text>()),
            ("chest", Child("chest", Child("chestSlot", panel.transform).transform)), ("star", Child("star", panel.transform)),
            ("timePlayLocker", Child("locker", panel.transform)), ("coinsRoot", coinsRoot), ("mapSprites", sprites),
            ("mainPanelImage", panel.GetComponent<Image>()), ("timePanel", Child("time", panel.transform)), ("bob", Child("bob", panel.transform)),
            ("timePanelLockHint", Child("hint", panel.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>()));
        var go = Child("UIMap", canvas);
        // Holding UIMap inactive defers Awake of all three components on it until every field, the
        // help end position and the play listener are in place.
        go.SetActive(false);
        Add<MapTooltips>(go, ("hand", Child("hand", Child("HandRoot", canvas).transform, typeof(SkeletonGraphic), typeof(CanvasGroup)).GetComponent<SkeletonGraphic>()));
        Add<MapBobController>(go, ("bobT", bob.transform), ("_animation", bobSkin));
        var map = Add<UIMap>(go, ("canvas", canvas.GetComponent<Canvas>()), ("scroll", scroll), ("scroll2", scroll2),
            ("raw", raw.GetComponent<RawImage>()), ("content", content), ("content2", content2), ("contentForRaws", Child("Raws", canvas, typeof(RectTransform)).transform),
            ("grid", Child("Grid", canvas, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>()), ("camLoadingScreen", Child("CamLoading", canvas)),
            ("mainRoadRoot", Child("MainRoadRoot", content2).transform), ("mainRoad", mainRoad), ("bonuses", Child("Bonuses", content).transform),
            ("branchesRoot", Child("BranchesRoot", content2).transform), ("buttonPrefab", proto), ("gatePrefab", gate), ("chestPrefab", chest),
            ("loadLevelPanel", panel), ("UIPanel", Child("UIPanel", canvas)), ("interactableRoot", Child("Interactable", canvas).transform),
            ("butterfliesRoot", Child("Butterflies", canvas).transform), ("helpStart", Child("HelpStart", content).transform),
            ("helpEnd", Child("HelpEnd", content).transform), ("blockPanel", Child("Block", canvas)));
        map.helpEnd.position = new Vector3(10, 0);
        play.onClick.AddListener(() => map.LoadCurrent(0));
        // The map's components wake here, with everything above already set.
        go.SetActive(true);
    }

    static GameObject MapButton(string name, Transform parent, float x, MapSprites sprites)
    {
        var b = Child(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        // Set after parenting, so this is the world position.
        b.transform.position = new Vector3(x, 0);
        Child("text", b.transform, typeof(Text), typeof(Shadow), typeof(Outline));
        Child("levelBase", b.transform, typeof(Image));
        var el = Child("elements", b.transform).transform;
        Child("starBase", el, typeof(Image)); Child("chest", el, typeof(Image));
        var coins = Child("coins", el).transform;
        for (int i = 0; i < 3; i++) Child("coin" + i, coins, typeof(Image));
        var g = Child("graphics", b.transform, typeof(SkeletonGraphic));
        g.SetActive(false);
        // Graphics start inactive; the component still gets a reference to them.
        Add<MapButton>(b, ("mapSprites", sprites), ("_graphics", g.GetComponent<SkeletonGraphic>()));
        return b;
    }

    // A component with its serialized fields set before its Awake, as a scene loads it.
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // activeSelf is remembered so an object that was inactive stays inactive and its Awake
        // still waits.
        bool active = go.activeSelf;
        // AddComponent on an inactive object defers Awake and OnEnable, so the fields below are
        // set before either runs.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        foreach (var (f, v) in fields) SetField(c, f, v);
        go.SetActive(active);
        return c;
    }

    // What the level's scene holds: camera, touch, the level with its items, Bob's spawner and the level's UI root.
    static void BuildLevel()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // At z -10 the camera sits in front of the z 0 plane where the items are placed.
        cam.transform.position = new Vector3(0, 0, -10);
        new GameObject("LeanTouch").AddComponent<LeanTouch>();
        var ui = new GameObject("UILevel");
        ui.SetActive(false);
        var canvas = Child("LevelCanvas", ui.transform);
        canvas.SetActive(false);
        // The canvas is inactive while UI_GameButtons' public fields are filled.
        var buttons = canvas.AddComponent<UI_GameButtons>();
        buttons.btnAction = Child("btnAction", canvas.transform);
        buttons.btnReverse = Child("btnReverse", canvas.transform);
        buttons.btnPause = Child("btnPause", canvas.transform);
        buttons.btnHelp = Child("btnHelp", canvas.transform);
        buttons.timePanel = Child("timePanel", canvas.transform);
        buttons.coins = Child("coins", canvas.transform, typeof(Spine.Unity.SkeletonGraphic)).GetComponent<Spine.Unity.SkeletonGraphic>();
        buttons.chest = Child("chest", canvas.transform, typeof(Spine.Unity.SkeletonGraphic)).GetComponent<Spine.Unity.SkeletonGraphic>();
        buttons.coins.transform.position = new Vector3(-2, 4.5f, 0);
        var hud = canvas.AddComponent<LevelUIAnimation>();
        // Five parts times three suffixes give 15 child transforms, each set into the field of the
        // same name. For example, "pauseButton", "pauseButtonStartPos" and "pauseButtonEndPos".
        foreach (var part in new[] { "specialButton", "reverseButton", "pauseButton", "coinsPanel", "fireflyButton" })
            foreach (var suffix in new[] { "", "StartPos", "EndPos" })
                SetField(hud, part + suffix, Child(part + suffix, canvas.transform).transform);
        SetField(hud, "blockPanel", Child("blockPanel", canvas.transform));
        canvas.SetActive(true);
        // Level is added to an active object, so its Awake sets Level.Instance now; its Start
        // waits for the next frame.
        var level = new GameObject("Level").AddComponent<Level>();

        // The items sit under an inactive parent, so none of their Awake runs until the list is
        // filled and the parent is switched on.
        var items = Inactive("Items", level.transform);
        var list = items.AddComponent<BaseItemList>();
        var checkpoint = Item("Checkpoint", items.transform, new Vector3(0, 1.5f, 0), typeof(ItemCheckpoint));
        Trigger(checkpoint.transform, new Vector2(2, 0.5f));
        var coin = Item("Coin", items.transform, new Vector3(1.5f, 0, 0), typeof(ItemCoin));
        var graphics = Child("graphics", coin.transform, typeof(SpriteRenderer));
        Child("graphicsOver", graphics.transform, typeof(Spine.Unity.SkeletonAnimation), typeof(MeshRenderer));
        Child("graphicsUnder", graphics.transform, typeof(Spine.Unity.SkeletonAnimation));
        Child("touch", coin.transform, typeof(CircleCollider2D));
        Child("mask", coin.transform);
        var door = Item("ExitDoor", items.transform, new Vector3(0, -3.5f, 0), typeof(ItemExitDoor), typeof(ItemTrigger));
        // Marks the door's trigger as the exit.
        door.GetComponent<ItemTrigger>().SpecialTriggerType = ItemTrigger.SpecialType.Exit;
        Child("graphics", door.transform, typeof(Spine.Unity.SkeletonAnimation));
        Child("graphics_over", door.transform, typeof(Spine.Unity.SkeletonAnimation));
        Child("flag", door.transform).SetActive(false);
        Trigger(door.transform, new Vector2(1, 1));
        // Takes every component on each object that is a BaseItem, in component order.
        list.list.AddRange(checkpoint.GetComponents<BaseItem>());
        list.list.AddRange(coin.GetComponents<BaseItem>());
        list.list.AddRange(door.GetComponents<BaseItem>());
        items.SetActive(true);

        var spawner = Inactive("BobSpawner", level.transform);
        // The spawner is positioned while inactive, so BobSpawner's Awake sees y 4.
        spawner.transform.position = new Vector3(0, 4, 0);
        spawner.AddComponent<BobSpawner>();
        spawner.SetActive(true);
    }

    // A serialized field as the scene sets it.
    static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);

    static GameObject Inactive(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        // Parented after deactivation, so nothing added later wakes before the caller activates
        // it.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Child(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        // The false keeps the local transform, so the child starts at its parent's origin.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    // A level item: its components, and the BaseLevelItem that hooks it to the level's events.
    static GameObject Item(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = Child(name, parent);
        go.transform.position = position;
        // BaseLevelItem comes first, pointing at its own object with events on, before the given
        // item components are added.
        go.AddComponent<BaseLevelItem>().IsEvents = true;
        go.GetComponent<BaseLevelItem>().item_content = go;
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static void Trigger(Transform item, Vector2 size)
    {
        var physics = Child("physics", item, typeof(TriggerExtension));
        var box = physics.AddComponent<BoxCollider2D>();
        // A trigger collider: it reports overlaps and does not block.
        box.isTrigger = true;
        box.size = size;
    }
}
