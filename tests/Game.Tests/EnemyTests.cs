/*
 * Tests each enemy type against a Bob built by hand, not from the prefab. xUnit runs the
 * constructor for every test, so each test gets a fresh level, item list, Bob and events list.
 * Enemy<T> puts an enemy under the item list with the two designer events recorded into events;
 * helpers such as Bee or Frog add the children each one uses. Child finds or creates nodes by
 * path, and Spine adds Spine graphics to them. A test moves Bob or fires a cannonball, advances
 * time, then checks states, animation names, sounds and the failed flag. Continue then replays the
 * checkpoint restore.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Spine.Unity;
using UnityEngine;
using Xunit;

// A level as its scene holds it: Level, camera, Bob, and the enemies under the level's item list.
public class EnemyTests : Scene
{
    /// <summary>
    /// failed is set by the level's fail event; the wasp test sets it back by hand before its
    /// second death.
    /// </summary>
    readonly Level level;
    readonly BaseItemList items;
    readonly BobController bob;
    readonly List<string> events = new List<string>();
    bool failed;

    public EnemyTests()
    {
        level = LevelKit.NewLevel();
        level.OnLevelFailEvent += (s, e) => failed = true;
        // Sound asserts read what this MasterAudio records.
        Make("MasterAudio", null, typeof(MasterAudio));
        var suit = ScriptableObject.CreateInstance<BobSuit>();
        // The suits manager gets one suit, made from a fresh BobSuit.
        Add<BobSuitsManager>(Make("BobSuitsManager"), ("suitsList", new List<SuitMarket> { new SuitMarket { suit = suit } }));
        items = Add<BaseItemList>(Make("Items"));
        // Bob goes under the item list: dynamic body, no designer events, a
        // graphics/SpineAnimation skeleton, a dynamic physics_states/main circle, a touch box and
        // a trigger sensor.
        var b = Make("Bob", items.transform);
        Body(b, RigidbodyType2D.Dynamic);
        Events(b);
        var anim = Make("SpineAnimation", Make("graphics", b.transform).transform).AddComponent<SkeletonAnimation>();
        Body(Make("main", Make("physics_states", b.transform).transform), RigidbodyType2D.Dynamic).gameObject.AddComponent<CircleCollider2D>();
        Make("touch", b.transform, typeof(BoxCollider2D));
        Make("sensor", b.transform).AddComponent<CircleCollider2D>().isTrigger = true;
        b.AddComponent<BobAbilitiesController>();
        Add<BobSuitsController>(b, ("_animation", anim));
        // BobController is added last, after these children and helpers; Bob is then listed as a
        // level item too.
        bob = Add<BobController>(b);
        items.list.Add(bob);
    }

    static Rigidbody2D Body(GameObject go, RigidbodyType2D type)
    {
        // Gravity scale 0 keeps each body where it is placed unless a test gives it a velocity.
        var rb = go.AddComponent<Rigidbody2D>();
        rb.bodyType = type;
        rb.gravityScale = 0;
        return rb;
    }

    // The designer's events of the item, each recorded by its name when sent.
    void Events(GameObject go, params string[] names)
    {
        // With no names the item gets IsEvents on and an empty group list; each name gives one
        // group holding one sequence whose event appends that name to events.
        var groups = new List<BaseLevelItem.ItemEventsGroup>();
        foreach (var n in names)
        {
            var seq = new BaseLevelItem.ItemEventsSequence { events = new UnityEngine.Events.UnityEvent() };
            seq.events.AddListener(() => events.Add(n));
            groups.Add(new BaseLevelItem.ItemEventsGroup { name = n, EventSequence = { seq } });
        }
        Add<BaseLevelItem>(go, ("IsEvents", true), ("ItemEvents", groups)).item_content = go;
    }

    // An enemy at x: its root (tagged Items) with a body and designer events, and a "trigger" child forwarding its overlaps.
    T Enemy<T>(float x, float y = 0, string trigger = "trigger") where T : BaseItem
    {
        // The trigger path may be nested: "tongue/trigger" makes "tongue" and then "trigger" under
        // it, and only the last node gets the TriggerExtension and trigger box.
        var go = Make(typeof(T).Name, items.transform);
        go.tag = "Items";
        go.transform.position = new Vector3(x, y, 0);
        Body(go, RigidbodyType2D.Kinematic);
        Events(go, "OnBobEnterTrigger", "OnEnemyTriggerTap");
        Child(go, trigger, typeof(TriggerExtension)).AddComponent<BoxCollider2D>().isTrigger = true;
        var e = Add<T>(go);
        items.list.Add(e);
        return e;
    }

    static GameObject Child(Component c, string path, params Type[] types) => Child(c.gameObject, path, types);

    /// <summary>
    /// Each path part is reused when it exists and made otherwise, so a second call on a path adds
    /// components to the same node. Enemy makes the frog's "tongue"; the later call only adds a
    /// SpriteRenderer to it.
    /// </summary>
    static GameObject Child(GameObject go, string path, params Type[] types)
    {
        var t = go.transform;
        foreach (var part in path.Split('/')) t = t.Find(part) ?? Make(part, t).transform;
        foreach (var type in types) t.gameObject.AddComponent(type);
        return t.gameObject;
    }

    // A Spine graphic playing its idle animation; the given animation carries the given events.
    static SkeletonAnimation Spine(Component c, string path, string animation = null, params (string, float)[] animationEvents)
    {
        // The asset is made even without an animation; given one, it carries the timed events, so
        // the bee's "attack" fires change_bob_fight at 0.3 and change_bob_bitten at 0.6.
        var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        if (animation != null) asset.SetAnimation(animation, 1, animationEvents);
        var go = Child(c, path, typeof(MeshRenderer));
        return Add<SkeletonAnimation>(go, ("skeletonDataAsset", asset), ("_animationName", "idle"), ("loop", true));
    }

    // A cannonball fired by Bob's cannon from x, flying right.
    void Shoot(float x, float y = 0)
    {
        // The ball sits outside the item list and flies right at 10, so from x 3 it meets an enemy
        // at x 5 in about 0.2 s; the tests allow 20 frames.
        var go = Make("Bullet");
        go.transform.position = new Vector3(x, y, 0);
        Body(go, RigidbodyType2D.Dynamic).velocity = new Vector2(10, 0);
        Child(go, "physics", typeof(TriggerExtension)).AddComponent<CircleCollider2D>().isTrigger = true;
        go.AddComponent<ItemBullet>().Go(bob);
    }

    /// <summary>
    /// Moves Bob's transform directly.
    /// </summary>
    void MoveBob(float x, float y = 0) => bob.transform.position = new Vector3(x, y, 0);

    void Tap(Component c, string path = "touch")
    {
        // Taps the world position of the child at path, by default "touch", then runs three frames
        // for the reaction.
        Lean.Touch.LeanTouch.SimulateTapAtWorld(c.transform.Find(path).position);
        Frames(3);
    }

    /// <summary>
    /// Gives null when track 0 plays nothing.
    /// </summary>
    static string Anim(SkeletonAnimation a) => a.AnimationState.GetCurrent(0)?.Animation.Name;

    // What ContinuePlay does when the player continues from the checkpoint.
    void Continue()
    {
        // Restore is non-public and found by name; if it is renamed, GetMethod gives null and the
        // Invoke throws.
        LevelCheckpointService.Instance.RestoreToCheckpoint();
        bob.TurnAllColliders(false);
        level.RestatCheckpointLevel();
        typeof(BobController).GetMethod("Restore", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(bob, null);
        Frames(2);
    }

    [Fact]
    public void Campfire_burns_Bob_on_contact_the_level_fails_and_its_body_freezes()
    {
        // The campfire stands at x 5 and Bob is moved onto it.
        var fire = Enemy<Campfire>(5);
        Frames(2);
        MoveBob(5);
        Frames(3);
        Assert.True(bob.isDead);
        Assert.Equal("burns", Anim(bob.bob_animation));
        // Only the enter event is recorded; no tap event is.
        Assert.Equal(new[] { "OnBobEnterTrigger" }, events);
        Seconds(3);
        Assert.True(failed);
        // On the fail the campfire's body becomes Static.
        Assert.Equal(RigidbodyType2D.Static, fire.GetComponent<Rigidbody2D>().bodyType);
    }

    [Fact]
    public void Campfire_spares_Bob_moving_up_fast_but_the_static_hazard_does_not()
    {
        Enemy<Campfire>(5);
        Enemy<EnemyType3>(10);
        Frames(2);
        // The upward velocity of 3 persists while Bob is moved, since his gravity scale is 0; the
        // campfire spares him, and EnemyType3 at x 10 kills him anyway.
        bob.rigid_circle.velocity = new Vector2(0, 3);
        MoveBob(5);
        Frames(3);
        Assert.False(bob.isDead);
        MoveBob(10);
        Frames(3);
        Assert.True(bob.isDead);
    }

    [Fact]
    public void A_cannonball_destroys_an_enemy_and_a_completed_level_freezes_the_others()
    {
        var hit = Enemy<EnemyType3>(5);
        // The "physics" box gives the ball something to hit; the ball flies right, so it meets the
        // enemy at 5, not the one at -5.
        Child(hit, "physics", typeof(BoxCollider2D));
        var other = Enemy<EnemyType3>(-5);
        Frames(2);
        Shoot(3);
        Frames(20);
        // Unity's == on a destroyed object gives true against null.
        Assert.True(hit == null);
        level.CompleteLevel();
        Assert.Equal(RigidbodyType2D.Static, other.GetComponent<Rigidbody2D>().bodyType);
    }

    EnemyBee Bee(float x)
    {
        var bee = Enemy<EnemyBee>(x);
        // Set writes speed by name; the path runs straight up from (x,0) to (x,4).
        Set(bee, "speed", 2f);
        bee.pauseBeforeFirstMove = 0.5f;
        Child(bee, "physics", typeof(BoxCollider2D)).AddComponent<BulletBaseItemReciver>();
        // The receiver is pointed back at the bee, so a ball hitting "physics" reaches it.
        Set(bee.transform.Find("physics").GetComponent<BulletBaseItemReciver>(), "myBaseItem", bee);
        Child(bee, "touch", typeof(BoxCollider2D));
        Spine(bee, "graphics/animation", "attack", ("change_bob_fight", 0.3f), ("change_bob_bitten", 0.6f));
        bee.gameObject.AddComponent<SpineAnimationCheckpointRestore>();
        bee.PathContainer = Make("path", bee.transform).transform;
        Make("p0", bee.PathContainer).transform.position = new Vector3(x, 0, 0);
        Make("p1", bee.PathContainer).transform.position = new Vector3(x, 4, 0);
        return bee;
    }

    [Fact]
    public void Bee_wakes_flies_its_path_then_bites_Bob_and_is_restored_at_the_checkpoint()
    {
        var bee = Bee(5);
        var graphics = bee.transform.Find("graphics/animation").GetComponent<SkeletonAnimation>();
        Frames(2);
        // Asleep after two frames, awake by 1.2 s, flying 2 s later and above y 1.
        Assert.Equal("sleep", Anim(graphics));
        Seconds(1.2f);
        Assert.Equal("wake up", Anim(graphics));
        Seconds(2);
        Assert.Equal("fly", Anim(graphics));
        Assert.True(bee.transform.position.y > 1);
        // Bob is put on the bee's current position so it attacks; bitten within 1 s, and the fail
        // comes 3 s later.
        MoveBob(bee.transform.position.x, bee.transform.position.y);
        Frames(3);
        Assert.Equal(EnemyBee.State.attack, bee.currentState);
        Seconds(1);
        Assert.Contains("Bob_DieBeeAttack", MasterAudio.PlayedSounds);
        Assert.Equal("bob_bitten", Anim(bob.bob_animation));
        Seconds(3);
        Assert.True(failed);
        Continue();
        // After the continue the bee flies again.
        Assert.Equal(EnemyBee.State.flying, bee.currentState);
        Assert.Equal("fly", Anim(graphics));
    }

    [Fact]
    public void Bee_holds_while_paused_and_a_cannonball_destroys_it()
    {
        var bee = Bee(5);
        Seconds(2.5f);
        level.PauseLevel();
        // Two frames after pausing, y is read, and it must hold for 0.5 s; after resuming it moves
        // again.
        Frames(2);
        var y = bee.transform.position.y;
        Seconds(0.5f);
        Assert.Equal(y, bee.transform.position.y);
        level.PauseLevel();
        Seconds(0.2f);
        Assert.NotEqual(y, bee.transform.position.y);
        // The ball is fired at the bee's current height.
        Shoot(3, bee.transform.position.y);
        Frames(20);
        Assert.Equal(EnemyBee.State.destroy, bee.currentState);
        Seconds(1.5f);
        // Unlike EnemyType3, the destroyed bee is deactivated, not destroyed, after 1.5 s.
        Assert.False(bee.gameObject.activeSelf);
    }

    [Fact]
    public void Crawler_patrols_turns_at_a_wall_knocks_Bob_down_and_is_restored_at_the_checkpoint()
    {
        // LevelCheckpointService.Instance is reached after NewLevel, with RestoreType.All.
        LevelCheckpointService.Instance.restoreType = LevelCheckpointService.RestoreType.All;
        var crawler = Enemy<EnemyCrawler>(5);
        Spine(crawler, "graphics");
        crawler.gameObject.AddComponent<SpineAnimationCheckpointRestore>();
        var wall = Make("wall");
        // A wall at x 2 is listed in Sides; Bob waits at x 20, out of reach.
        wall.transform.position = new Vector3(2, 0, 0);
        wall.AddComponent<BoxCollider2D>();
        crawler.Sides.Add(wall);
        MoveBob(20);
        Frames(2);
        Seconds(0.5f);
        // Within 0.5 s the crawler has moved left of 5; after 4 s its side reads -1 and it still
        // moves.
        Assert.True(crawler.transform.position.x < 5);
        Seconds(4);
        Assert.True(crawler.side == -1);
        Assert.Equal(EnemyCrawler.CrawlState.Move, crawler.currentState);
        // Bob just 0.2 ahead makes it attack and knocks him down.
        MoveBob(crawler.transform.position.x + 0.2f);
        Frames(3);
        Assert.Equal(EnemyCrawler.CrawlState.Attack, crawler.currentState);
        Assert.Equal("bob_falls_from_hedgehog", Anim(bob.bob_animation));
        Seconds(3);
        Assert.True(failed);
        MoveBob(20);
        Continue();
        // The continue puts it back at x 5 to one decimal place, with a dynamic body again.
        Assert.Equal(5, crawler.transform.position.x, 1);
        Assert.Equal(RigidbodyType2D.Dynamic, crawler.GetComponent<Rigidbody2D>().bodyType);
    }

    EnemyFrog Frog(float x)
    {
        // The root sits at y 3; the tongue trigger's local (0,-3) brings it down to y 0, Bob's
        // height, as a 1 by 2 box.
        var frog = Enemy<EnemyFrog>(x, 3, "tongue/trigger");
        frog.transform.Find("tongue/trigger").localPosition = new Vector3(0, -3, 0);
        frog.transform.Find("tongue/trigger").GetComponent<BoxCollider2D>().size = new Vector2(1, 2);
        Child(frog, "tongue", typeof(SpriteRenderer));
        Spine(frog, "graphics");
        Spine(frog, "topsheet");
        Spine(frog, "under");
        Child(frog, "touch", typeof(BoxCollider2D));
        Child(frog, "DepthMask");
        frog.gameObject.AddComponent<SpineAnimationCheckpointRestore>();
        return frog;
    }

    [Fact]
    public void Frog_sleeps_when_tapped_then_wakes_and_grabs_Bob_and_is_restored_at_the_checkpoint()
    {
        var frog = Frog(5);
        MoveBob(20);
        Frames(2);
        // Bob is kept at x 20 so that only the tap acts; the frog then sleeps and plays
        // "Flower_Hide".
        Tap(frog);
        Assert.Contains("OnEnemyTriggerTap", events);
        Assert.Contains("Flower_Hide", MasterAudio.PlayedSounds);
        MoveBob(5);
        // At x 5 Bob is still alive after 1 s, but grabbed within the next 3 s.
        Seconds(1);
        Assert.False(bob.isDead);
        Seconds(3);
        Assert.True(bob.isDead);
        Assert.Equal("bob_frog", Anim(bob.bob_animation));
        Assert.Contains("OnBobEnterTrigger", events);
        Seconds(1);
        // A second later he is above y 3, pulled up to the frog.
        Assert.True(bob.transform.position.y > 3);
        Seconds(3);
        Assert.True(failed);
        MoveBob(20);
        Continue();
        // The continue shows the tongue again and clears the frog's private isSleep.
        Assert.True(frog.transform.Find("tongue").gameObject.activeSelf);
        Assert.False(Get<bool>(frog, "isSleep"));
    }

    EnemyMole Mole(float x)
    {
        var mole = Enemy<EnemyMole>(x);
        foreach (var p in new[] { "graphics", "topsheet", "under", "arm" }) Spine(mole, p);
        // The touch box is 2 above the mole; DelayAfterTouch is 1.
        Child(mole, "touch", typeof(BoxCollider2D)).transform.localPosition = new Vector3(0, 2, 0);
        mole.gameObject.AddComponent<SpineAnimationCheckpointRestore>();
        mole.DelayAfterTouch = 1;
        return mole;
    }

    [Fact]
    public void Mole_buries_when_tapped_then_grabs_Bob_and_is_restored_at_the_checkpoint()
    {
        var mole = Mole(5);
        var graphics = mole.transform.Find("graphics").GetComponent<SkeletonAnimation>();
        MoveBob(20);
        Frames(2);
        Tap(mole);
        // The tap buries the mole with "Crab_Hide"; Bob is then put just right of it, at 5.3.
        Assert.Equal("mole_buries", Anim(graphics));
        Assert.Contains("Crab_Hide", MasterAudio.PlayedSounds);
        MoveBob(5.3f);
        Seconds(1.5f);
        Assert.False(bob.isDead);
        Seconds(1);
        // Back to "mole_static" after 2.5 s; within 2 more s Bob is caught.
        Assert.Equal("mole_static", Anim(graphics));
        Seconds(2);
        Assert.True(bob.isDead);
        Assert.StartsWith("bob_mole", Anim(bob.bob_animation));
        // The grab pulls Bob to within 0.1 of x 4.49, left of the mole.
        Assert.InRange(bob.transform.position.x, 4.39f, 4.59f);
        Seconds(3);
        Assert.True(failed);
        MoveBob(20);
        Continue();
        // The continue clears the private isLocked and leaves the mole static.
        Assert.False(Get<bool>(mole, "isLocked"));
        Assert.Equal("mole_static", Anim(graphics));
    }

    EnemyRabbit Rabbit(float x, bool first)
    {
        var rabbit = Enemy<EnemyRabbit>(x);
        rabbit.IsFirst = first;
        Spine(rabbit, "graphics");
        Spine(rabbit, "graphics_topsheet");
        Child(rabbit, "touch", typeof(BoxCollider2D)).transform.localPosition = new Vector3(0, 2, 0);
        rabbit.gameObject.AddComponent<SpineAnimationCheckpointRestore>();
        return rabbit;
    }

    [Fact]
    public void Tapped_rabbit_hides_its_partner_emerges_and_grabs_Bob_and_they_are_restored_at_the_checkpoint()
    {
        var first = Rabbit(5, true);
        var second = Rabbit(10, false);
        // The two rabbits point at each other; Bob stands on the second, at x 10, and is not
        // harmed before the first is tapped.
        first.otherRabbit = second;
        second.otherRabbit = first;
        MoveBob(10);
        Frames(2);
        Assert.False(bob.isDead);
        Tap(first);
        Assert.Contains("Lizard_Hiding", MasterAudio.PlayedSounds);
        // 1.2 s after the tap the partner emerges, and 1 s later it has grabbed Bob.
        Seconds(1.2f);
        Assert.Contains("Lizard_Appearing_Bush", MasterAudio.PlayedSounds);
        Seconds(1);
        Assert.True(bob.isDead);
        Assert.Equal("bob_rabbit", Anim(bob.bob_animation));
        Assert.Equal("rabbit_grabbed_bob", Anim(second.transform.Find("graphics").GetComponent<SkeletonAnimation>()));
        Seconds(3);
        Assert.True(failed);
        MoveBob(20);
        Continue();
        // The continue clears the partner's isLocked.
        Assert.False(Get<bool>(second, "isLocked"));
    }

    [Fact]
    public void Jumper_jumps_on_its_timer_only_from_the_ground_and_burns_Bob()
    {
        var jumper = Enemy<EnemyJumper>(5);
        // One entry: jump every 0.5 s with force 1000.
        jumper.characteristics = new List<EnemyJumper.JumperValues> { new EnemyJumper.JumperValues { TimeToJump = 0.5f, JumpForce = 1000 } };
        Spine(jumper, "graphics");
        Spine(jumper, "shadow");
        jumper.transform.Find("trigger").gameObject.layer = 2; // Ignore Raycast: its own trigger is no ground
        var rb = jumper.GetComponent<Rigidbody2D>();
        // Enemy made the body kinematic; dynamic lets the jump force move it.
        rb.bodyType = RigidbodyType2D.Dynamic;
        MoveBob(20);
        Seconds(2);
        // With no ground under it for 2 s, it never jumps.
        Assert.Equal(0, rb.velocity.y);
        var ground = Make("ground");
        // The 4 by 0.2 box centred at y -0.3 has its top at y -0.2, just below the jumper at y 0.
        ground.transform.position = new Vector3(5, -0.3f, 0);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(4, 0.2f);
        Seconds(2);
        Assert.True(rb.velocity.y > 0);
        Assert.Equal("jump", Anim(jumper.transform.Find("graphics").GetComponent<SkeletonAnimation>()));
        // Moved onto the jumper, Bob burns.
        MoveBob(jumper.transform.position.x, jumper.transform.position.y);
        Frames(3);
        Assert.Equal("burns", Anim(bob.bob_animation));
    }

    EnemyJumper2 Jumper2(float x)
    {
        var jumper = Enemy<EnemyJumper2>(x);
        jumper.pauseBeforeFirstJump = 0.5f;
        jumper.onJumperDie = new UnityEngine.Events.UnityEvent();
        // Records the death event into events under its name.
        jumper.onJumperDie.AddListener(() => events.Add("onJumperDie"));
        Spine(jumper, "graphics");
        Child(jumper, "physics", typeof(BoxCollider2D));
        jumper.gameObject.AddComponent<SpineAnimationCheckpointRestore>();
        return jumper;
    }

    [Fact]
    public void Jumper2_hops_knocks_Bob_down_and_is_restored_at_the_checkpoint()
    {
        var jumper = Jumper2(5);
        MoveBob(20);
        Frames(2);
        float top = 0;
        // The peak height, sampled over 60 single frames, must lie between 0.8 and 1.1, and x
        // stays 5: the hops are straight up.
        for (int i = 0; i < 60; i++) { Frames(1); top = Math.Max(top, jumper.transform.position.y); }
        Assert.InRange(top, 0.8f, 1.1f);
        Assert.Equal(5, jumper.transform.position.x);
        MoveBob(5);
        Frames(3);
        Assert.Equal("bob_falls_from_hedgehog", Anim(bob.bob_animation));
        Assert.Equal("killed_bob", Anim(jumper.transform.Find("graphics").GetComponent<SkeletonAnimation>()));
        Seconds(3);
        Assert.True(failed);
        MoveBob(20);
        Continue();
        // The continue puts it back at (5,0,0) playing "jump", and it hops again within 1.5 s.
        Assert.Equal(new Vector3(5, 0, 0), jumper.transform.position);
        Assert.Equal("jump", Anim(jumper.transform.Find("graphics").GetComponent<SkeletonAnimation>()));
        Seconds(1.5f);
        Assert.True(jumper.transform.position.y > 0.5f); // it hops again
    }

    [Fact]
    public void Jumper2_hopping_as_the_level_is_restored_stands_at_its_place()
    {
        LevelCheckpointService.Instance.restoreType = LevelCheckpointService.RestoreType.All;
        var jumper = Jumper2(5);
        MoveBob(20);
        Frames(2);
        bob.FireBob();
        Seconds(2.7f);
        // 2.7 s after FireBob the level has failed while the jumper is mid-hop (its private
        // jumping flag).
        Assert.True(failed && Get<bool>(jumper, "jumping"));
        LevelCheckpointService.Instance.Invoke("RestoreToCheckpoint", 0); // within a frame, as ContinuePlay's animation ends
        Frames(3);
        // Three frames after the restore it stands at y 0.
        Assert.Equal(0, jumper.transform.position.y);
    }

    [Fact]
    public void Jumper2_hit_by_a_cannonball_plays_its_end_and_sends_its_event()
    {
        var jumper = Jumper2(5);
        jumper.startByTrigger = true;
        Frames(2);
        Shoot(3);
        Frames(20);
        // The hit sends onJumperDie exactly once, plays "jump_to_destroy", and deactivates the
        // jumper within 1 s.
        Assert.Equal(new[] { "onJumperDie" }, events);
        Assert.Equal("jump_to_destroy", Anim(jumper.transform.Find("graphics").GetComponent<SkeletonAnimation>()));
        Seconds(1);
        Assert.False(jumper.gameObject.activeSelf);
    }

    EnemyGhost Ghost(float x)
    {
        var ghost = Enemy<EnemyGhost>(x);
        Child(ghost, "graphics", typeof(SpriteRenderer));
        // The touch box sits 2 above the ghost, at (x,2).
        Child(ghost, "touch", typeof(BoxCollider2D)).transform.localPosition = new Vector3(0, 2, 0);
        ghost.GhostSpeed = 2;
        return ghost;
    }

    [Fact]
    public void Ghost_chases_Bob_after_StartMoving_and_burns_him()
    {
        var ghost = Ghost(5);
        MoveBob(1);
        Frames(2);
        ghost.StartMoving();
        Seconds(1);
        // At GhostSpeed 2 from x 5, 1 s brings it to about 5 - 2 = 3, give or take 0.5; the 2 left
        // to Bob at x 1 take about 1 s more, and the test waits 1.5 s.
        Assert.InRange(ghost.transform.position.x, 2.5f, 3.5f);
        Seconds(1.5f);
        Assert.True(bob.isDead);
        Assert.Equal("burns", Anim(bob.bob_animation));
    }

    [Fact]
    public void Ghost_vanishes_when_tapped_but_not_on_a_tap_beside_it()
    {
        var ghost = Ghost(5);
        Frames(2);
        // This tap at (5,4) lands 2 above the touch box at (5,2), so the ghost stays.
        Lean.Touch.LeanTouch.SimulateTapAtWorld(new Vector3(5, 4, 0));
        Seconds(0.5f);
        Assert.True(ghost != null);
        Tap(ghost);
        Seconds(0.5f);
        // Tap hits the touch box, and within 0.5 s the ghost is destroyed.
        Assert.True(ghost == null);
    }

    [Fact]
    public void Rocket_sees_Bob_speeds_up_and_explodes_on_him_and_the_enemies_around()
    {
        var rocket = Enemy<EnemyRocket>(5);
        rocket.angryTime = 0.5f;
        rocket.maxSpeed = 2;
        // Bob stays at the origin, 5 away, inside the 6-long left ray, so the rocket sees him at
        // once and turns Angry.
        rocket.LeftRayLenght = 6;
        rocket.explosionRadius = 4;
        Child(rocket, "graphics", typeof(SpriteRenderer));
        Body(Child(rocket, "physics", typeof(CircleCollider2D)), RigidbodyType2D.Dynamic);
        // The enemy at (5.5,3) is about 3.04 from the rocket's start, inside the radius of 4.
        var near = Enemy<EnemyType3>(5.5f, 3);
        Child(near, "physics", typeof(BoxCollider2D));
        Frames(2);
        Assert.Equal(EnemyRocket.AarghState.Angry, rocket.currentState);
        Seconds(0.6f);
        // After 0.6 s, past the 0.5 s angry time, it moves, and its wheel spins between 1 and 199.
        Assert.Equal(EnemyRocket.AarghState.Move, rocket.currentState);
        var wheel = rocket.transform.Find("physics").GetComponent<Rigidbody2D>();
        Assert.InRange(wheel.angularVelocity, 1, 199);
        MoveBob(4.6f);
        Frames(3);
        Assert.Equal("burns", Anim(bob.bob_animation));
        // Its blast burns Bob and destroys the nearby enemy.
        Assert.True(near == null);
    }

    [Fact]
    public void A_cannonball_frees_the_wasp_in_the_jar_which_bites_Bob()
    {
        var jar = Enemy<EnemyWaspInJar>(5);
        jar.GetComponent<BaseLevelItem>().IsEvents = false; // a jar with no designer events: the level's fail doesn't reach it
        Spine(jar, "wasp", "attack", ("change_bob_fight", 0.3f), ("change_bob_bitten", 0.6f));
        Spine(jar, "jar");
        Child(jar, "physics", typeof(BoxCollider2D));
        jar.gameObject.AddComponent<SpineAnimationCheckpointRestore>();
        MoveBob(0);
        Frames(2);
        // The ball from x 3 breaks the jar at x 5, and the wasp leaves ("fetch away").
        Shoot(3);
        Frames(20);
        Assert.Equal("fetch away", Anim(jar.transform.Find("wasp").GetComponent<SkeletonAnimation>()));
        // Within 5 s the wasp bites Bob; the fail follows within 3 s.
        Seconds(5);
        Assert.Contains("Bob_DieBeeAttack", MasterAudio.PlayedSounds);
        Assert.Equal("bob_bitten", Anim(bob.bob_animation));
        Seconds(3);
        Assert.True(failed);
        Continue();
        // The continue puts the wasp back at its jar, (5,0,0).
        Assert.Equal(new Vector3(5, 0, 0), jar.transform.Find("wasp").position);
        failed = false; // Bob burns as the wasp flies out again: the continue puts it back at its jar
        Shoot(3);
        // The second ball frees the wasp again, and Bob is burnt at once; after that continue the
        // wasp must still be at its jar 1 s later.
        bob.FireBob();
        Seconds(2.3f);
        Assert.True(failed);
        Continue();
        Seconds(1);
        Assert.Equal(new Vector3(5, 0, 0), jar.transform.Find("wasp").position);
    }
}
