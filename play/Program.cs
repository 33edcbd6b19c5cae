// The start: does the host's (Unity's) part. It builds what the first scene holds, runs frames and
// prints what the game logs; then it builds one level as its scene holds it and plays it to the end.
using System;
using Lean.Touch;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Debug.Log("== boot ==");
        new GameObject("InitGame").AddComponent<InitGame>();
        Run(120);

        Debug.Log("== level ==");
        Host.Scenes["Level_1"] = BuildLevel;
        // what the map's "play" button does (UIMap.LoadCurrent)
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 1, rootIndex = 0, sceneName = "Level_1" }, StageManager.GameMode.DEFAULT);
        StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.map);
        LoadingManager.Instance.LoadLevel("Level_1");
        for (int i = 0; i < 600 && Level.Instance == null; i++) Host.Step(1f / 60f);
        if (Level.Instance == null) { Debug.LogError("the level did not load"); return; }

        bool completed = false;
        Level.Instance.OnLevelCompleteEvent += (s, e) => completed = true;
        Run(3);
        var coin = UnityEngine.Object.FindObjectOfType<ItemCoin>();
        Debug.Log("== tap the coin ==");
        if (coin != null) LeanTouch.SimulateTapAtWorld(coin.transform.position);
        Run(3);
        Debug.Log("== tap Bob ==");
        LeanTouch.SimulateTapAtWorld(BobController.instance.transform.position);
        Run(3);
        Debug.Log("Bob: " + BobController.instance.bob_animation.AnimationName);
        for (int i = 0; i < 1200 && !completed; i++) Host.Step(1f / 60f);
        Debug.Log(completed ? "== level complete ==" : "== level not complete ==");
        Debug.Log("SavedLevels: " + PlayerPrefs.GetString("SavedLevels"));
        Debug.Log("== end ==");
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Host.Step(1f / 60f);
    }

    // What the level's scene holds: camera, touch, the level with its items, Bob's spawner and the level's UI root.
    static void BuildLevel()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        new GameObject("LeanTouch").AddComponent<LeanTouch>();
        var ui = new GameObject("UILevel");
        ui.SetActive(false);
        var canvas = Child("LevelCanvas", ui.transform);
        canvas.SetActive(false);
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
        foreach (var part in new[] { "specialButton", "reverseButton", "pauseButton", "coinsPanel", "fireflyButton" })
            foreach (var suffix in new[] { "", "StartPos", "EndPos" })
                SetField(hud, part + suffix, Child(part + suffix, canvas.transform).transform);
        SetField(hud, "blockPanel", Child("blockPanel", canvas.transform));
        canvas.SetActive(true);
        var level = new GameObject("Level").AddComponent<Level>();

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
        door.GetComponent<ItemTrigger>().SpecialTriggerType = ItemTrigger.SpecialType.Exit;
        Child("graphics", door.transform, typeof(Spine.Unity.SkeletonAnimation));
        Child("graphics_over", door.transform, typeof(Spine.Unity.SkeletonAnimation));
        Child("flag", door.transform).SetActive(false);
        Trigger(door.transform, new Vector2(1, 1));
        list.list.AddRange(checkpoint.GetComponents<BaseItem>());
        list.list.AddRange(coin.GetComponents<BaseItem>());
        list.list.AddRange(door.GetComponents<BaseItem>());
        items.SetActive(true);

        var spawner = Inactive("BobSpawner", level.transform);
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
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Child(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    // A level item: its components, and the BaseLevelItem that hooks it to the level's events.
    static GameObject Item(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = Child(name, parent);
        go.transform.position = position;
        go.AddComponent<BaseLevelItem>().IsEvents = true;
        go.GetComponent<BaseLevelItem>().item_content = go;
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static void Trigger(Transform item, Vector2 size)
    {
        var physics = Child("physics", item, typeof(TriggerExtension));
        var box = physics.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = size;
    }
}
