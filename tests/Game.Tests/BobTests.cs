/*
 * Tests of BobController on a level built with LevelKit, or on the Bob prefab loaded from
 * Resources. Each test sends input as LeanTouch's simulated touches or as direct calls such as
 * FireBob and PauseLevel, then advances time with Frames and Seconds. It asserts on Bob's Spine
 * animation name, his body's spin and kinematic state, and the sounds MasterAudio recorded. The
 * shared log collects level events and test listeners in firing order, so asserts compare whole
 * sequences. Setups that need Bob to stay where he is placed set Physics2D.gravity to zero.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Lean.Touch;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class BobTests : Scene
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the log starts empty every time; asserts such
    /// as { "dies", "fail" } check both the entries and their order.
    /// </summary>
    readonly List<string> log = new List<string>();

    // Bob spawned on a level; no gravity stands in for the ground he would roll on.
    BobController OnLevel(bool flipped = false)
    {
        Physics2D.gravity = Vector2.zero;
        var level = LevelKit.NewLevel();
        // The level's fail event and Bob's start of dying are logged as "fail" and "dies", the two
        // entries the death tests count.
        level.OnLevelFailEvent += (s, e) => log.Add("fail");
        level.onBobStartsDie += () => log.Add("dies");
        var bob = LevelKit.Bob(Vector3.zero, flipped);
        // One frame runs before the caller looks, so a test's first asserts already see him
        // rolling: "go" with spin -100, or 100 when flipped.
        Frames(1);
        return bob;
    }

    static string Anim(BobController bob) => bob.bob_animation.AnimationName;
    /// <summary>
    /// The swipe offsets of 200 used with this are in screen units, not world units.
    /// </summary>
    static Vector2 Screen(BobController bob) => LeanTouch.WorldToScreen(bob.transform.position);

    [Fact]
    public void A_tap_hides_Bob_in_his_shell_and_a_second_brings_him_out()
    {
        var bob = OnLevel();
        int clicks = 0;
        bob.OnCliked += () => clicks++;
        Assert.Equal("go", Anim(bob));
        Assert.Equal(-100f, bob.rigid_circle.angularVelocity);
        LeanTouch.SimulateTapAtWorld(bob.transform.position);
        // Three frames let the tap be read; Bob then plays "hiding" and his spin drops to 0.
        Frames(3);
        Assert.Equal("hiding", Anim(bob));
        Assert.Equal(0f, bob.rigid_circle.angularVelocity);
        // By 1.1 s the hide has settled into the still pose "in_sink_statics"; the second tap
        // brings him out within 1.2 s.
        Seconds(1.1f);
        Assert.Equal("in_sink_statics", Anim(bob));
        LeanTouch.SimulateTapAtWorld(bob.transform.position);
        Seconds(1.2f);
        Assert.Equal("go", Anim(bob));
        // OnCliked counts both taps, hiding and coming out alike.
        Assert.Equal(2, clicks);
        Assert.Equal(-100f, bob.rigid_circle.angularVelocity);
        // Only sounds starting with "Bob_" are compared, so other sounds do not matter, but these
        // two must come in this order.
        Assert.Equal(new[] { "Bob_HideShell", "Bob_OutShell" }, MasterAudio.PlayedSounds.FindAll(s => s.StartsWith("Bob_")));
    }

    [Fact]
    public void A_swipe_turns_Bob_round_and_his_events_fire_but_not_while_the_level_is_paused()
    {
        var bob = OnLevel();
        var events = bob.GetComponent<BobEventsComponent>();
        events.onSwipeToLeft.AddListener(() => log.Add("left"));
        events.onSwipe.AddListener(() => log.Add("swipe"));
        var p = Screen(bob);
        // PauseLevel toggles: this call pauses, and the call before the second swipe resumes.
        Level.Instance.PauseLevel();
        LeanTouch.SimulateDown(0, p);
        LeanTouch.SimulateMove(0, p + new Vector2(200, 0));
        LeanTouch.SimulateUp(0);
        Frames(4);
        // The swipe made while paused neither flips Bob nor fires his events; his body is
        // kinematic, his spin 0 and his animation stopped with timeScale 0.
        Assert.False(bob.isFlipped);
        Assert.True(bob.rigid_circle.isKinematic);
        Assert.Equal(0f, bob.rigid_circle.angularVelocity);
        Assert.Equal(0f, bob.bob_animation.timeScale);
        Level.Instance.PauseLevel();
        LeanTouch.SimulateDown(0, p);
        LeanTouch.SimulateMove(0, p - new Vector2(200, 0));
        LeanTouch.SimulateUp(0);
        Frames(4);
        Assert.True(bob.isFlipped);
        Assert.Equal("turn", Anim(bob));
        // The log holds exactly "swipe" then "left", which also proves the paused swipe sent
        // nothing.
        Assert.Equal(new[] { "swipe", "left" }, log);
        // After 2.1 s the turn is over: he rolls mirrored (FlipX, spin +100) and the head slot
        // shows "hat_right".
        Seconds(2.1f);
        Assert.Equal("go", Anim(bob));
        Assert.True(bob.bob_animation.skeleton.FlipX);
        Assert.Equal(100f, bob.rigid_circle.angularVelocity);
        Assert.Equal("hat_right", bob.bob_animation.skeleton.attachments["head"]);
        // No frame runs after CompleteLevel, so the freeze asserted next happens inside that call.
        Level.Instance.CompleteLevel();
        Assert.True(bob.rigid_circle.isKinematic);
        Assert.Equal(0f, bob.bob_animation.timeScale);
    }

    [Fact]
    public void Bob_burns_and_the_level_fails_after_his_death_animation()
    {
        var bob = OnLevel();
        int dead = 0;
        bob.OnBobIsDead += (s, e) => dead++;
        bob.FireBob();
        // One frame after FireBob he burns, "dies" is logged once, OnBobIsDead fires once and his
        // body is kinematic.
        Frames(1);
        Assert.Equal("burns", Anim(bob));
        Assert.Equal(new[] { "dies" }, log);
        Assert.Equal(1, dead);
        Assert.True(bob.rigid_circle.isKinematic);
        // The fail waits for the death animation: it is absent at 1.9 s and logged by 2.1 s.
        Seconds(1.9f);
        Assert.Equal(new[] { "dies" }, log);
        Seconds(0.2f);
        Assert.Equal(new[] { "dies", "fail" }, log);
        Assert.Contains("Bob_Burning", MasterAudio.PlayedSounds);
    }

    [Fact]
    public void A_grab_plays_its_finish_animation_and_a_second_death_is_ignored()
    {
        var bob = OnLevel();
        bob.GrabByFrog();
        // A fall straight after the grab is ignored: the animation stays "bob_frog" and "dies" is
        // logged only once.
        bob.FallBob();
        Assert.Equal("bob_frog", Anim(bob));
        // By 1.05 s the grab has moved on to "bob_frog_finish", held with timeScale 0; the fail
        // follows within another 1.1 s.
        Seconds(1.05f);
        Assert.Equal("bob_frog_finish", Anim(bob));
        Assert.Equal(0f, bob.bob_animation.timeScale);
        Assert.Equal(new[] { "dies" }, log);
        Seconds(1.1f);
        Assert.Equal(new[] { "dies", "fail" }, log);
        Assert.Contains("Flower_Eat", MasterAudio.PlayedSounds);
    }

    [Fact]
    public void A_flipped_spawner_sends_Bob_rolling_the_other_way()
    {
        var bob = OnLevel(true);
        Assert.True(bob.isFlipped);
        Assert.True(bob.bob_animation.skeleton.FlipX);
        Assert.Equal(100f, bob.rigid_circle.angularVelocity);
    }

    [Fact]
    public void Bob_springs_out_of_the_portal_held_until_his_animation_ends()
    {
        Physics2D.gravity = Vector2.zero;
        // The portal stands at (3,0), so spawnPoint's local (0,1) is world (3,1), where Bob is
        // expected to appear.
        var level = LevelKit.NewLevel();
        var portal = LevelKit.Item("Portal", new Vector3(3, 0), typeof(ItemSpawnPortal));
        LevelKit.Child("graphics", portal, typeof(SkeletonAnimation));
        LevelKit.Child("graphicsOver", portal, typeof(SkeletonAnimation));
        LevelKit.Child("spawnPoint", portal).transform.localPosition = new Vector3(0, 1);
        LevelKit.Child("spawnPointHidden", portal);
        // The prefab's Bob is kept inactive and flagged StartFromSpawnPortal before LevelKit.List
        // gives him and the portal to the level.
        var bob = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Characters/Bob"));
        bob.SetActive(false);
        bob.name = "Bob";
        bob.GetComponent<BobController>().StartFromSpawnPortal = true;
        LevelKit.List(portal, bob);
        Frames(2);
        var b = BobController.instance;
        Assert.Equal(new Vector3(3, 1), bob.transform.position);
        Assert.Equal(new Vector3(3, 1), b.GetInitPos());
        Assert.Equal("bob_spring_in_the_level", Anim(b));
        // During the spring-out his body is held with FreezeAll; the first PauseLevel also stops
        // the portal's graphics, and the second resumes them.
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, b.rigid_circle.constraints);
        level.PauseLevel();
        Assert.Equal(0f, portal.transform.Find("graphics").GetComponent<SkeletonAnimation>().timeScale);
        level.PauseLevel();
        // After 1.1 s he is released: rolling, unblocked and free of constraints.
        Seconds(1.1f);
        Assert.Equal("go", Anim(b));
        Assert.False(b.isBlocked);
        Assert.Equal(RigidbodyConstraints2D.None, b.rigid_circle.constraints);
    }

    /// <summary>
    /// A shell of cover type "jump" with two looping idle Spine graphics and a LevelKit trigger;
    /// Shell reads the state of its "graphics" animation.
    /// </summary>
    static GameObject Cover(Vector3 position)
    {
        var cover = LevelKit.Item("Shell", position, typeof(BobCover), typeof(SpineAnimationCheckpointRestore));
        cover.GetComponent<BobCover>().CoverType = "jump";
        Add<SkeletonAnimation>(LevelKit.Child("graphics", cover, typeof(MeshRenderer)), ("_animationName", "idle"), ("loop", true));
        Add<SkeletonAnimation>(LevelKit.Child("clouds", cover), ("_animationName", "idle"), ("loop", true));
        LevelKit.Trigger(cover);
        return cover;
    }

    static string Shell(GameObject cover) => cover.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName;

    [Fact]
    public void A_shell_stops_Bob_flies_onto_him_and_changes_his_ability_and_skin()
    {
        LevelKit.NewLevel();
        // Gravity is not zeroed in this test: Bob starts at y 3, above the shell at y 1.
        var cover = Cover(new Vector3(0, 1));
        LevelKit.List(cover);
        var bob = LevelKit.Bob(new Vector3(0, 3));
        // Each change logs the ability's type and the animate flag; the one change expected gives
        // "ability jump True".
        bob.abilityController.OnAbilityChange += (a, animate, button) => log.Add("ability " + a?.abilityType + " " + animate);
        // At 0.9 s Bob and the shell play their change animations while Bob is blocked and
        // kinematic; a second later the shell is gone, and Bob has the jump skin and JumpAbility
        // and is free again.
        Seconds(0.9f);
        Assert.Equal("change_of_shell", Anim(bob));
        Assert.Equal("change_of_shell2", Shell(cover));
        Assert.True(bob.isBlocked && bob.rigid_circle.isKinematic);
        Seconds(1);
        Assert.False(cover.activeSelf);
        Assert.Equal(BobController.Skin.jump, bob.skin);
        Assert.Equal(new[] { "ability jump True" }, log);
        Assert.Same(bob.GetComponent<JumpAbility>(), bob.abilityController.CurrentAbility);
        Assert.False(bob.isBlocked || bob.rigid_circle.isKinematic);
    }

    [Fact]
    public void Bob_can_jump_again_once_landed_in_a_scene_without_a_level()
    {
        Physics2D.gravity = Vector2.zero;
        var bob = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Characters/Bob")).GetComponent<BobController>();
        // No level exists here, so StartItem is called by hand.
        bob.StartItem();
        var jump = bob.GetComponent<JumpAbility>();
        // The ability is forced usable; after UseAbility, two frames falling at -1 then two at
        // rest must leave it usable again.
        jump.CanUseAbility = true;
        jump.UseAbility();
        bob.rigid_circle.velocity = new Vector2(0, -1); // he falls, then lands
        Frames(2);
        bob.rigid_circle.velocity = Vector2.zero;
        Frames(2);
        Assert.True(jump.CanUseAbility);
    }

    [Fact]
    public void A_checkpoint_saves_Bob_and_the_items_as_he_enters_it_and_a_restart_restores_them()
    {
        // The checkpoint service comes before the level, with RestoreType.All so that items are
        // restored as well as Bob.
        Add<LevelCheckpointService>(new GameObject("LevelCheckpointService"), ("restoreType", LevelCheckpointService.RestoreType.All));
        var level = LevelKit.NewLevel();
        level.OnLevelFailEvent += (s, e) => log.Add("fail");
        // Bob falls from y 3 past the shell at y 1, the checkpoint at y -1.5 and the shell at y
        // -4; 4.5 s covers all three.
        var before = Cover(new Vector3(0, 1));
        var cp = LevelKit.Checkpoint(new Vector3(0, -1.5f));
        var after = Cover(new Vector3(0, -4));
        LevelKit.List(before, cp, after);
        int saves = 0;
        // OnSaveEvents gets one new UnityEvent whose listener counts saves; exactly one save is
        // expected.
        cp.GetComponent<ItemCheckpoint>().OnSaveEvents.Add(new UnityEngine.Events.UnityEvent());
        cp.GetComponent<ItemCheckpoint>().OnSaveEvents[0].AddListener(() => saves++);
        var bob = LevelKit.Bob(new Vector3(0, 3));
        Seconds(4.5f);
        Assert.Equal(1, saves);
        Assert.False(before.activeSelf || after.activeSelf);
        bob.FireBob();
        Seconds(2.1f);
        Assert.Equal(new[] { "fail" }, log);
        // what "continue" does (ContinuePlay): graphics and items back, Bob brought to the checkpoint, the level resumes
        Call(bob, "RestoreGraphics");
        LevelCheckpointService.Instance.RestoreToCheckpoint();
        bob.TurnAllColliders(false);
        // GetInitPos gives the checkpoint's (0,-1.5) here, as the position assert below shows.
        bob.transform.position = bob.GetInitPos();
        level.RestatCheckpointLevel();
        Call(bob, "Restore");
        Frames(1);
        // The shell used before the save stays gone, while the one used after it is back at (0,-4)
        // playing idle; Bob keeps the jump skin he had at the save.
        Assert.False(before.activeSelf);
        Assert.True(after.activeSelf);
        Assert.Equal(new Vector3(0, -4), after.transform.position);
        Assert.Equal("idle", Shell(after));
        Assert.Equal(new Vector3(0, -1.5f), bob.transform.position);
        Assert.Equal(BobController.Skin.jump, bob.skin);
        Assert.False(bob.isDead || bob.isBlocked || level.IsPauseLevel);
        Assert.Equal("in_sink_statics", Anim(bob));
    }

    [Fact]
    public void Enough_taps_break_the_ice_else_Bob_dies_when_the_delay_runs_out()
    {
        var bob = OnLevel();
        var ice = new GameObject("ice");
        // The trap's FreezeObj is the ice template; it takes 2 taps to break, and Bob dies after 1
        // s.
        var freeze = Add<BobFreezeController>(new GameObject("trap"), ("FreezeObj", ice), ("CountTapToDestruct", 2), ("DelayToDead", 1f));
        freeze.StartFreeze();
        Assert.Equal(0f, bob.Speed);
        // StartFreeze stops Bob and adds a second object named from "ice" next to the template, so
        // two are found.
        Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<GameObject>(), g => g.name.StartsWith("ice")).Length);
        // Two taps, each followed by three frames, reach the count of 2 and give Bob back his
        // speed of 100.
        for (int i = 0; i < 2; i++) { LeanTouch.SimulateTapAtWorld(bob.transform.position); Frames(3); }
        Assert.Equal(100f, bob.Speed);
        Assert.False(bob.isDisableBob);
        Assert.Equal("go", Anim(bob));
        // A second freeze met with one tap is not enough: past the 1 s delay Bob dies burning.
        freeze.StartFreeze();
        LeanTouch.SimulateTapAtWorld(bob.transform.position);
        Seconds(1.1f);
        Assert.Equal(new[] { "dies" }, log);
        Assert.Equal("burns", Anim(bob));
    }

    [Fact]
    public void A_platform_carries_Bob_up_and_holds_him_while_the_level_is_paused()
    {
        var bob = OnLevel();
        // A kinematic trigger platform at the origin, where Bob stands, moving at (1,2).
        var platform = Make("platform", null, typeof(Rigidbody2D), typeof(BoxCollider2D));
        platform.GetComponent<BoxCollider2D>().isTrigger = true;
        platform.GetComponent<Rigidbody2D>().isKinematic = true;
        platform.GetComponent<Rigidbody2D>().velocity = new Vector2(1, 2);
        Add<PlatformPhysicsControl>(platform, ("myRb", platform.GetComponent<Rigidbody2D>()));
        var body = bob.rigid_circle;
        body.velocity = new Vector2(0.5f, 0);
        Frames(3);
        // Bob keeps his own x speed of 0.5 and takes the platform's y speed of 2.
        Assert.Equal(new Vector2(0.5f, 2), body.velocity);
        Level.Instance.PauseLevel();
        // While paused, his velocity is zero and his position holds over three frames.
        Vector3 held = bob.transform.position;
        Frames(3);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Equal(held, bob.transform.position);
    }
}
