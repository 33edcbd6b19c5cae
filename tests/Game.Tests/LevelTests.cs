/*
 * Builds bare levels in code and checks the Level's lifecycle and the items and designer helpers
 * around it. LevelKit assembles a level the way its scene would: items are made inactive and woken
 * by List, and Bob comes from a BobSpawner. Tests that need a current level set it on StageManager
 * before NewLevel. LevelTests records each Level event in a shared log through Listen and compares
 * whole sequences, so the order of calls inside a test is part of what it checks.
 */
using System;
using System.Collections.Generic;
using Lean.Touch;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// A level as its scene holds it: camera, touch, the level, items under an item list, Bob from his spawner.
static class LevelKit
{
    /// <summary>
    /// Creates the objects a level scene starts with and adds the Level last, after GameModel,
    /// camera and LeanTouch exist. The camera at z = -10 faces the z = 0 plane where items and taps
    /// lie.
    /// </summary>
    public static Level NewLevel()
    {
        GameModel.GetInstance().Init(new GameObject("GoogleAnalytics").AddComponent<GoogleAnalyticsV4>()); // as the boot's InitGame does
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        new GameObject("LeanTouch").AddComponent<LeanTouch>();
        return new GameObject("Level").AddComponent<Level>();
    }

    /// <summary>
    /// Creates an inactive item at position with a BaseLevelItem whose IsEvents is on and whose
    /// item_content is the item itself. The extra components are added while it is inactive, so
    /// their Awake waits for List.
    /// </summary>
    public static GameObject Item(string name, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        Scene.Add<BaseLevelItem>(go, ("IsEvents", true), ("item_content", go));
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    public static GameObject Child(string name, GameObject parent, params Type[] components) => Scene.Make(name, parent.transform, components);

    /// <summary>
    /// Gives item a physics child with a TriggerExtension and a square trigger BoxCollider2D of
    /// side size; doors use 1 and checkpoints 2.
    /// </summary>
    public static void Trigger(GameObject item, float size = 1f)
    {
        var box = Child("physics", item, typeof(TriggerExtension), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(size, size);
    }

    // The level's item list wakes the items; they show when the level starts.
    public static void List(params GameObject[] items)
    {
        var list = Scene.Add<BaseItemList>(new GameObject("Items"));
        // Reparenting keeps world positions (true), so items stay where they were made. Each
        // item's BaseItem components join the list before the item is activated.
        foreach (var i in items) { i.transform.SetParent(list.transform, true); list.list.AddRange(i.GetComponents<BaseItem>()); i.SetActive(true); }
    }

    /// <summary>
    /// Adds a BobSpawner at position with isFlipX set and returns BobController.instance, which the
    /// tests expect the spawner to have created by the time Add returns.
    /// </summary>
    public static BobController Bob(Vector3 position, bool flipped = false)
    {
        var spawner = new GameObject("BobSpawner");
        spawner.transform.position = position;
        Scene.Add<BobSpawner>(spawner, ("isFlipX", flipped));
        return BobController.instance;
    }

    /// <summary>
    /// An exit door: ItemExitDoor plus an ItemTrigger of special type Exit, two skeleton graphics,
    /// a hidden flag and a 1-unit trigger. Time mode is expected to swap the graphics for the flag.
    /// </summary>
    public static GameObject Door(Vector3 position)
    {
        var door = Item("ExitDoor", position, typeof(ItemExitDoor), typeof(ItemTrigger));
        door.GetComponent<ItemTrigger>().SpecialTriggerType = ItemTrigger.SpecialType.Exit;
        Child("graphics", door, typeof(SkeletonAnimation));
        Child("graphics_over", door, typeof(SkeletonAnimation));
        Child("flag", door).SetActive(false);
        Trigger(door);
        return door;
    }

    public static GameObject Checkpoint(Vector3 position)
    {
        var cp = Item("Checkpoint", position, typeof(ItemCheckpoint));
        Trigger(cp, 2f);
        return cp;
    }

    /// <summary>
    /// A coin of the given color with sprite and skeleton graphics, a touch collider and a mask
    /// child.
    /// </summary>
    public static GameObject Coin(Vector3 position, ItemCoin.CoinColor color)
    {
        var coin = Item("Coin", position, typeof(ItemCoin));
        coin.GetComponent<ItemCoin>().mainColor = color;
        var g = Child("graphics", coin, typeof(SpriteRenderer));
        Child("graphicsOver", g, typeof(SkeletonAnimation), typeof(MeshRenderer));
        Child("graphicsUnder", g, typeof(SkeletonAnimation));
        Child("touch", coin, typeof(CircleCollider2D));
        Child("mask", coin);
        return coin;
    }
}

public class LevelTests : Scene
{
    /// <summary>
    /// Event names in arrival order, filled by the handlers Listen attaches.
    /// </summary>
    readonly List<string> log = new List<string>();

    /// <summary>
    /// Attaches a handler to each of the eight Level events, logging pause together with its
    /// IsPause value, and returns the same level.
    /// </summary>
    Level Listen(Level level)
    {
        level.OnLevelStartEvent += (s, e) => log.Add("start");
        level.OnLevelPauseEvent += (s, e) => log.Add("pause " + e.IsPause);
        level.OnLevelCompleteEvent += (s, e) => log.Add("complete");
        level.OnLevelFailEvent += (s, e) => log.Add("fail");
        level.OnLevelRestartCheckpointEvent += (s, e) => log.Add("restart");
        level.OnTimeCompleteEvent += (s, e) => log.Add("time complete");
        level.OnTimesUpEvent += (s, e) => log.Add("times up");
        level.OnResumeAfterTimesUpEvent += (s, e) => log.Add("resume");
        return level;
    }

    [Fact]
    public void Bob_falls_through_the_checkpoint_into_the_exit_door_and_the_level_is_saved_passed()
    {
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 2 }, StageManager.GameMode.DEFAULT);
        var level = Listen(LevelKit.NewLevel());
        // Door at y = -3, checkpoint at 0 and Bob at 3, so he drops through the checkpoint on his
        // way to the door.
        var door = LevelKit.Door(new Vector3(0, -3));
        LevelKit.List(LevelKit.Checkpoint(new Vector3(0, 0)), door);
        var bob = LevelKit.Bob(new Vector3(0, 3));
        Seconds(1.5f);
        // After 1.5 s the checkpoint has become Bob's start, the level has only started and Bob is
        // still blocked.
        Assert.Equal(new Vector3(0, 0), bob.GetInitPos());
        Assert.Equal(new[] { "start" }, log);
        Assert.True(bob.isBlocked);
        Seconds(2.5f);
        Assert.Equal(new[] { "start", "complete" }, log);
        // The save should name level 0-2 with state 2.
        Assert.Contains("{\"id\":\"0-2\"", PlayerPrefs.GetString("SavedLevels"));
        Assert.Contains("\"state\":2", PlayerPrefs.GetString("SavedLevels"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void The_level_reports_its_start_fail_and_completion_to_the_analytics_that_have_consent(bool consent)
    {
        // Consent is set before the level exists, so every tracker sees it.
        Options.data.consent_analytic = consent;
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 2 }, StageManager.GameMode.DEFAULT);
        var level = LevelKit.NewLevel();
        LevelKit.List(LevelKit.Door(new Vector3(0, -3)));
        Frames(1);
        // Fail, restart from the checkpoint, then spawn Bob above the door at y = -3 so the level
        // completes within 2 s.
        level.FailLevel();
        level.RestatCheckpointLevel();
        LevelKit.Bob(new Vector3(0, 0));
        Seconds(2);
        // Unity Analytics gets all three events either way; Facebook, GameAnalytics and Google
        // Analytics get them only with consent.
        Assert.Equal(new[] { "level_start Level_2", "level_fail Level_2", "level_complete Level_2" }, UnityEngine.Analytics.Analytics.Sent.ConvertAll(e => e.name + " " + e.data["level_name"]));
        Assert.Equal(consent ? new[] { "fb_level_start", "fb_level_fail", "fb_level_complete" } : new string[0], Facebook.Unity.FB.LoggedEvents.ConvertAll(e => e.Name));
        Assert.Equal(consent ? new[] { "Start Level_2", "Fail Level_2", "Complete Level_2" } : new string[0], GameAnalyticsSDK.GameAnalytics.ProgressionEvents.ConvertAll(e => e.Key + " " + e.Value));
        Assert.Equal(consent ? 3 : 0, GoogleAnalyticsV4.LoggedEvents.Count);
    }

    [Fact]
    public void The_level_pauses_ends_once_restarts_from_a_checkpoint_and_holds_its_waits_while_paused()
    {
        var level = Listen(LevelKit.NewLevel());
        Frames(1);
        bool waited = false;
        // A 0.5 s level wait started before pausing must not finish during the paused second, and
        // must finish 0.6 s after resuming.
        level.StartCoroutine(Waiting());
        System.Collections.IEnumerator Waiting() { yield return level.WaitForSeconds(0.5f); waited = true; }
        level.PauseLevel();
        Seconds(1);
        Assert.False(waited);
        level.PauseLevel();
        Seconds(0.6f);
        Assert.True(waited);
        // Once the level has failed, completing or timing out logs nothing and the level stays
        // paused.
        level.FailLevel();
        level.CompleteLevel();
        level.TimesUp();
        Assert.True(level.IsPauseLevel);
        // Restarting from the checkpoint logs restart and then pause False.
        level.RestatCheckpointLevel();
        // Times-up logs pause True before times up, and resuming logs pause False before resume.
        // After CompleteLevel, the CompleteLevelTime call adds no log entry.
        level.TimesUp();
        level.ResumeAfterTimesUp();
        level.CompleteLevel();
        level.CompleteLevelTime();
        Assert.Equal(new[] { "start", "pause True", "pause False", "fail", "restart", "pause False", "pause True", "times up", "pause False", "resume", "complete" }, log);
    }

    /// <summary>
    /// Sets level 3 current in TIME mode with the given limit and builds an inactive UILevel
    /// holding a UI_TimePanel and its text. The tests expect the level to activate that root when
    /// it starts.
    /// </summary>
    static GameObject TimeMode(float seconds)
    {
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 3, timeModeSec = seconds }, StageManager.GameMode.TIME);
        var ui = new GameObject("UILevel");
        ui.SetActive(false);
        Add<UI_TimePanel>(Make("time", ui.transform), ("timeText", Make("text", ui.transform, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>()));
        return ui;
    }

    [Fact]
    public void The_level_times_up_when_the_time_mode_timer_runs_out()
    {
        TimeMode(1);
        Listen(LevelKit.NewLevel());
        // With a 1 s limit only start is logged at 0.9 s; by 1.2 s the level has paused and timed
        // up.
        Seconds(0.9f);
        Assert.Equal(new[] { "start" }, log);
        Seconds(0.3f);
        Assert.Equal(new[] { "start", "pause True", "times up" }, log);
    }

    [Fact]
    public void Time_mode_turns_the_exit_door_into_the_finish_flag_hides_coins_and_the_flag_saves_the_star()
    {
        // A 30 s limit keeps the timer from running out during the test.
        var ui = TimeMode(30);
        var level = Listen(LevelKit.NewLevel());
        var door = LevelKit.Door(new Vector3(0, -3));
        var coin = LevelKit.Coin(new Vector3(2, 0), ItemCoin.CoinColor.blue);
        LevelKit.List(door, coin);
        Frames(1);
        Assert.True(ui.activeSelf);
        Assert.False(coin.activeSelf);
        Assert.True(door.transform.Find("flag").gameObject.activeSelf);
        Assert.False(door.transform.Find("graphics").gameObject.activeSelf);
        // Bob at y = -1 lands on the door at -3 within a second.
        LevelKit.Bob(new Vector3(0, -1));
        Seconds(1);
        // Reaching the flag logs pause True and time complete instead of complete.
        Assert.Equal(new[] { "start", "pause True", "time complete" }, log);
        Assert.Contains("\"id\":\"0-3\"", PlayerPrefs.GetString("SavedLevels"));
        Assert.Contains("\"gotStar\":true", PlayerPrefs.GetString("SavedLevels"));
    }

    [Fact]
    public void Coins_found_in_an_earlier_run_are_hidden_when_the_constants_say_so_and_stay_saved()
    {
        // Saved data for level 0-1 lists one found coin before LoadLevels reads it.
        PlayerPrefs.SetString("SavedLevels", "{\"levelsData\":[{\"id\":\"0-1\",\"foundCoins\":[1],\"state\":2}]}");
        LevelSaveManager.LoadLevels();
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 1 }, StageManager.GameMode.DEFAULT);
        // With hideCollectedCoins on, the earlier find counts: the pink coin is expected hidden
        // and the blue one shown.
        Consts.Instance.hideCollectedCoins = true;
        LevelKit.NewLevel();
        var blue = LevelKit.Coin(new Vector3(-1, 0), ItemCoin.CoinColor.blue);
        var pink = LevelKit.Coin(new Vector3(1, 0), ItemCoin.CoinColor.pink);
        LevelKit.List(blue, pink);
        Frames(1);
        Assert.True(blue.activeSelf);
        Assert.False(pink.activeSelf);
        StageManager.GetInstance().FindCoins(1, ItemCoin.CoinColor.blue);
        Assert.Equal(new[] { ItemCoin.CoinColor.blue }, StageManager.GetInstance().foundCoins);
        Level.Instance.CompleteLevel();
        // Completing saves this run's coin alongside the earlier one.
        Assert.Contains("\"foundCoins\":[1,0]", PlayerPrefs.GetString("SavedLevels"));
        // the next level, where no coin was ever found, shows its pink coin
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { trueIndex = 2 }, StageManager.GameMode.DEFAULT);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level_2");
        LevelKit.NewLevel();
        pink = LevelKit.Coin(new Vector3(1, 0), ItemCoin.CoinColor.pink);
        LevelKit.List(pink);
        Frames(1);
        Assert.True(pink.activeSelf);
    }

    [Fact]
    public void Items_hide_until_the_level_starts_then_follow_its_pause_and_end()
    {
        var level = LevelKit.NewLevel();
        var door = LevelKit.Door(new Vector3(0, 0));
        var pause = LevelKit.Item("Bush", new Vector3(3, 0), typeof(ItemSpinePause));
        Set(pause.GetComponent<ItemSpinePause>(), "autoSearch", true);
        pause.GetComponent<ItemSpinePause>().freezePhysics = true;
        var leaf = LevelKit.Child("leaf", pause, typeof(SkeletonAnimation), typeof(Rigidbody2D));
        LevelKit.List(door, pause);
        bool hiddenAtStart = false;
        // The handler checks visibility at the moment the start event fires: both items are still
        // inactive then and active one frame later.
        level.OnLevelStartEvent += (s, e) => hiddenAtStart = !door.activeSelf && !pause.activeSelf;
        Frames(1);
        Assert.True(hiddenAtStart);
        Assert.True(door.activeSelf && pause.activeSelf);
        var graphics = door.transform.Find("graphics").GetComponent<SkeletonAnimation>();
        // A timeScale of 2 shows that resuming restores the leaf's own value rather than 1.
        leaf.GetComponent<SkeletonAnimation>().timeScale = 2;
        level.PauseLevel();
        Assert.Equal(0, graphics.timeScale);
        Assert.Equal(0, leaf.GetComponent<SkeletonAnimation>().timeScale);
        Assert.True(leaf.GetComponent<Rigidbody2D>().isKinematic);
        level.PauseLevel();
        Assert.Equal(1, graphics.timeScale);
        Assert.Equal(2, leaf.GetComponent<SkeletonAnimation>().timeScale);
        Assert.False(leaf.GetComponent<Rigidbody2D>().isKinematic);
        // The door's private IsLevelOnPause follows pause and resume, and turns on again when the
        // level fails.
        Assert.False(Get<bool>(door.GetComponent<ItemExitDoor>(), "IsLevelOnPause"));
        level.FailLevel();
        Assert.True(Get<bool>(door.GetComponent<ItemExitDoor>(), "IsLevelOnPause"));
    }

    [Fact]
    public void A_touch_layer_above_an_item_takes_its_taps()
    {
        LevelKit.NewLevel();
        var coin = LevelKit.Coin(new Vector3(0, 0), ItemCoin.CoinColor.blue);
        // The coin is on touch layer 1 and a cover collider at the same spot is on layer 2. The
        // cover is expected to take the tap; once lowered to layer 1 the tap reaches the coin.
        coin.AddComponent<TouchLayer>().layer = 1;
        LevelKit.List(coin);
        var cover = Make("cover", null, typeof(BoxCollider2D));
        cover.AddComponent<TouchLayer>().layer = 2;
        Frames(1);
        LeanTouch.SimulateTapAtWorld(Vector3.zero);
        Frames(3);
        Assert.False(Get<bool>(coin.GetComponent<ItemCoin>(), "activated"));
        cover.GetComponent<TouchLayer>().layer = 1;
        LeanTouch.SimulateTapAtWorld(Vector3.zero);
        Frames(3);
        Assert.True(Get<bool>(coin.GetComponent<ItemCoin>(), "activated"));
    }

    [Fact]
    public void Spine_paused_with_the_level_gets_its_time_scale_back()
    {
        var level = LevelKit.NewLevel();
        var spine = Make("clouds", null, typeof(SkeletonAnimation));
        // 0.5 shows the pre-pause time scale coming back, not a reset to 1.
        spine.GetComponent<SkeletonAnimation>().timeScale = 0.5f;
        spine.AddComponent<AnimationExtension>();
        level.PauseLevel();
        Assert.Equal(0, spine.GetComponent<SkeletonAnimation>().timeScale);
        level.PauseLevel();
        Assert.Equal(0.5f, spine.GetComponent<SkeletonAnimation>().timeScale);
    }

    [Fact]
    public void Checkpoint_service_saves_and_restores_all_items_or_only_those_in_Bobs_death()
    {
        var cp = Scene.Add<ItemCheckpoint>(new GameObject("cp"));
        int saves = 0, restores = 0, cpSaves = 0, cpRestores = 0;
        // One UnityEvent each counts the checkpoint's own save and restore callbacks.
        cp.OnSaveEvents = new List<UnityEvent> { new UnityEvent() };
        cp.OnSaveEvents[0].AddListener(() => cpSaves++);
        cp.OnRestoreEvents = new List<UnityEvent> { new UnityEvent() };
        cp.OnRestoreEvents[0].AddListener(() => cpRestores++);
        var service = LevelCheckpointService.Instance;
        service.onSave += () => saves++;
        service.onRestore += () => restores++;
        // Setting the checkpoint saves once, raising onSave and the checkpoint's save event.
        service.SetCheckpoint(cp);
        Assert.Equal((1, 1), (saves, cpSaves));
        service.restoreType = LevelCheckpointService.RestoreType.All;
        service.RestoreToCheckpoint();
        Assert.Equal((1, 1), (restores, cpRestores));
        // In OnlyBob mode the service's onRestore does not fire again, while the checkpoint's
        // restore event still does.
        service.restoreType = LevelCheckpointService.RestoreType.OnlyBob;
        var triggers = new[] { Scene.Add<ItemTrigger>(new GameObject("a")), Scene.Add<ItemTrigger>(new GameObject("b")) };
        // Each trigger saves itself as off and is then turned on, so a restore would switch it
        // back off.
        foreach (var t in triggers) { t.TurnOff(); t.CheckpointSave(); t.TurnOn(); }
        // The first trigger is listed twice. Only listed triggers are restored, so it goes off
        // while the second stays on.
        service.AddItemToRestoredList(triggers[0]);
        service.AddItemToRestoredList(triggers[0]);
        service.RestoreToCheckpoint();
        Assert.Equal((1, 2), (restores, cpRestores));
        Assert.False(Get<bool>(triggers[0], "triggerEnable"));
        Assert.True(Get<bool>(triggers[1], "triggerEnable"));
        // Turned on again, it stays on through another restore, so the list does not carry over
        // from the previous restore.
        triggers[0].TurnOn();
        service.RestoreToCheckpoint();
        Assert.True(Get<bool>(triggers[0], "triggerEnable"));
    }

    [Fact]
    public void Parallax_layers_move_against_the_follower_by_their_speed()
    {
        var target = new GameObject("camera");
        var far = new GameObject("far");
        // speedModifier 0.5: the follower moves 4 right, so far moves 4 × 0.5 = 2 the other way,
        // to x = -2.
        Add<ParallaxController>(new GameObject("parallax"), ("parallaxFollower", target),
            ("objects", new[] { new ParallaxObject { parallaxObject = far, speedModifier = 0.5f } }));
        Frames(1);
        target.transform.position = new Vector3(4, 0);
        Frames(1);
        Assert.Equal(-2f, far.transform.position.x, 3);
    }

    [Fact]
    public void Designer_helpers_branch_on_the_run_keep_items_across_scenes_toggle_colliders_and_push_bodies()
    {
        var helper = Make("helper", null, typeof(FromMapConditionHelper)).GetComponent<FromMapConditionHelper>();
        string branch = null;
        helper.fromMap.AddListener(() => branch = "map");
        helper.notFromMap.AddListener(() => branch = "other");
        // A restart run fires fromMap; a revive run fires notFromMap.
        StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.restart);
        helper.DoCondition();
        Assert.Equal("map", branch);
        StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.revive);
        helper.DoCondition();
        Assert.Equal("other", branch);

        // Two items share the name lever. After DoInit on the new one and a scene load, the old
        // one is gone and its conditionValue of 2 is on the new one.
        var old = Make("old", null, typeof(DontDestroyGameItem), typeof(ItemTriggerCondition));
        old.GetComponent<DontDestroyGameItem>().ItemName = "lever";
        old.GetComponent<ItemTriggerCondition>().conditionValue = 2;
        var fresh = Make("new", null, typeof(DontDestroyGameItem), typeof(ItemTriggerCondition));
        fresh.GetComponent<DontDestroyGameItem>().ItemName = "lever";
        fresh.GetComponent<DontDestroyGameItem>().DoInit();
        UnityEngine.SceneManagement.SceneManager.LoadScene("next");
        Frames(1);
        Assert.True(old == null);
        Assert.Equal(2, fresh.GetComponent<ItemTriggerCondition>().conditionValue);

        var wall = Make("wall", null, typeof(PhysicsDisabler), typeof(BoxCollider2D));
        var brick = Make("brick", wall.transform, typeof(CircleCollider2D));
        // Disabling turns off the colliders on the object and its children; enabling brings the
        // child's back.
        wall.GetComponent<PhysicsDisabler>().DisablePhysics();
        Assert.False(wall.GetComponent<Collider2D>().enabled || brick.GetComponent<Collider2D>().enabled);
        wall.GetComponent<PhysicsDisabler>().EnablePhysics();
        Assert.True(brick.GetComponent<Collider2D>().enabled);

        var body = Make("ball", null, typeof(Rigidbody2D)).GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(1, 0);
        // Rigidbody2D's default mass is 1, so the impulse (0, 3) adds 3 to the vertical velocity
        // and (1, 0) becomes (1, 3) at once.
        Add<PhysicsForceApplier>(new GameObject("push"), ("impulse", new Vector2(0, 3)), ("body", body)).ApplyImpulse();
        Assert.Equal(new Vector2(1, 3), body.velocity);
    }

    [Fact]
    public void Designer_events_run_after_their_delay_hold_while_paused_never_after_the_level_ends_nor_under_a_wrong_name()
    {
        // Zero gravity keeps Bob where the taps aim.
        Physics2D.gravity = Vector2.zero;
        var level = LevelKit.NewLevel();
        var bob = LevelKit.Bob(Vector3.zero);
        var groups = bob.GetComponent<BaseLevelItem>().ItemEvents;
        // Group 0 holds stopped with a 2 s delay, and group 1 holds unstopped with 0.5 s.
        foreach (var (g, name, delay) in new[] { (0, "stopped", 2f), (1, "unstopped", 0.5f) })
        {
            var e = new UnityEvent();
            e.AddListener(() => log.Add(name));
            groups[g].EventSequence.Add(new BaseLevelItem.ItemEventsSequence { delay = delay, events = e });
        }
        Frames(1);
        // A tap on Bob starts the wait. Nothing runs through 1.5 s, a 3 s pause and 1.3 s more,
        // and stopped is logged 0.5 s after that; unstopped never runs.
        LeanTouch.SimulateTapAtWorld(bob.transform.position);
        Seconds(1.5f);
        level.PauseLevel();
        Seconds(3);
        level.PauseLevel();
        Seconds(1.3f);
        Assert.Empty(log);
        Seconds(0.5f);
        Assert.Equal(new[] { "stopped" }, log);
        // Under the misspelt name Unstoped, group 1 is expected to stay silent.
        groups[1].name = "Unstoped";
        LeanTouch.SimulateTapAtWorld(bob.transform.position);
        Seconds(1.2f);
        // After these taps and the level's completion, nothing more is logged in the next 2.5 s.
        LeanTouch.SimulateTapAtWorld(bob.transform.position);
        Seconds(1.2f);
        level.CompleteLevel();
        Seconds(2.5f);
        Assert.Equal(new[] { "stopped" }, log);
    }
}
