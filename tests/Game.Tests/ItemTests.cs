/*
 * Play-mode tests for level items, each running in a scene built by its own test. NewLevel sets up
 * a camera, touch input, a Level and the item list, and Item<T> then spawns items, tags them and
 * registers them in that list, so NewLevel must run first. Child and Zone build the named child
 * objects and colliders an item's hierarchy gets, and Listen attaches a BaseLevelItem whose event
 * groups feed counters the tests read. Tests then move Bob, simulate taps or let frames and
 * seconds pass, and check item state, global singletons and the sounds MasterAudio records.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class ItemTests : Scene
{
    /// <summary>
    /// Item list of the current level; NewLevel assigns it and Item&lt;T&gt; appends to it, so it
    /// is null until NewLevel has run.
    /// </summary>
    BaseItemList list;

    void NewLevel()
    {
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Make("LeanTouch", null, typeof(Lean.Touch.LeanTouch));
        Make("Level", null, typeof(Level));
        // The list is kept so that Item<T> and the chest test can register items in it directly.
        list = Make("items", null, typeof(BaseItemList)).GetComponent<BaseItemList>();
    }

    /// <summary>
    /// Each field pair is a member name and a value that Add&lt;T&gt; applies to the new component.
    /// Calling this before NewLevel fails on the null list.
    /// </summary>
    T Item<T>(string name, Vector3 pos, params (string, object)[] fields) where T : BaseItem
    {
        var go = Make(name);
        go.tag = "Items";
        go.transform.position = pos;
        var item = Add<T>(go, fields);
        list.list.Add(item);
        return item;
    }

    /// <summary>
    /// Walks the slash-separated path from the parent, reusing a child where Find locates one and
    /// creating it otherwise, so Child(c, "graphics") followed by Child(c, "graphics/graphicsOver")
    /// leaves a single graphics object. Components are added only to the last object on the path.
    /// </summary>
    static GameObject Child(Component parent, string path, params System.Type[] components)
    {
        Transform t = parent.transform;
        foreach (var part in path.Split('/')) t = t.Find(part) ?? Make(part, t).transform;
        foreach (var c in components) t.gameObject.AddComponent(c);
        return t.gameObject;
    }

    /// <summary>
    /// Gives an item its "physics" trigger area; without isTrigger the BoxCollider2D would be solid
    /// and would block Bob rather than report his entry.
    /// </summary>
    static GameObject Zone(Component item)
    {
        var go = Child(item, "physics", typeof(BoxCollider2D), typeof(TriggerExtension));
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    // Level events of the item, named as its BaseLevelItem lists them; counts how often each fired.
    static int[] Listen(Component item, params string[] names)
    {
        var counts = new int[names.Length];
        var groups = new List<BaseLevelItem.ItemEventsGroup>();
        for (int i = 0; i < names.Length; i++)
        {
            // A fresh k for each pass is needed because the lambda captures the variable and C#
            // shares one i across all passes of a for loop; capturing i would make every listener
            // increment counts[names.Length] and throw.
            int k = i;
            var e = new UnityEvent();
            e.AddListener(() => counts[k]++);
            var g = new BaseLevelItem.ItemEventsGroup { name = names[i] };
            g.EventSequence.Add(new BaseLevelItem.ItemEventsSequence { events = e });
            groups.Add(g);
        }
        // With no names this only attaches a BaseLevelItem with an empty ItemEvents list, which
        // the cannon, timer, gun and coin tests use when they count nothing.
        Add<BaseLevelItem>(item.gameObject, ("IsEvents", true), ("ItemEvents", groups), ("item_content", item.gameObject));
        return counts;
    }

    static GameObject Hud()
    {
        var hud = Make("LevelCanvas");
        // The coin test expects a collected coin to finish within 1 unit of this point.
        hud.transform.position = new Vector3(-2, 4, 0);
        Add<UI_GameButtons>(hud, ("coins", Child(hud.transform, "coins", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>()));
        return hud;
    }

    ItemCoin Coin(Vector3 pos, ItemCoin.CoinColor color)
    {
        // The colour decides the pickup sound the tests expect: green plays Star3_Take, blue plays
        // Star1_Take.
        var c = Item<ItemCoin>("coin", pos, ("mainColor", color));
        Child(c, "graphics", typeof(SpriteRenderer));
        Child(c, "graphics/graphicsOver", typeof(SkeletonAnimation), typeof(MeshRenderer));
        Child(c, "graphics/graphicsUnder", typeof(SkeletonAnimation));
        Child(c, "touch", typeof(CircleCollider2D));
        Child(c, "mask");
        return c;
    }

    ItemCannon Cannon(Vector3 pos, params (string, object)[] fields)
    {
        var c = Item<ItemCannon>("cannon", pos, fields);
        Child(c, "graphicsUnder", typeof(SkeletonAnimation));
        Child(c, "graphicsOver", typeof(SkeletonAnimation));
        Child(c, "physics", typeof(BoxCollider2D));
        // The counters are dropped here; each cannon just gets an empty BaseLevelItem.
        Listen(c);
        return c;
    }

    /// <summary>
    /// Maps a Z euler angle into the range -180 to 180 so that small negative turns compare
    /// correctly, e.g. z = 350 gives (350 + 540) % 360 - 180 = -10, and z = 45 gives 45.
    /// </summary>
    static float Angle(Transform t) => (t.eulerAngles.z + 540f) % 360f - 180f;

    /// <summary>
    /// Counts every Gun_Shot entry recorded so far, so a test compares running totals, not shots
    /// per interval.
    /// </summary>
    static int Shots() => DarkTonic.MasterAudio.MasterAudio.PlayedSounds.FindAll(x => x == "Gun_Shot").Count;

    static void Tap(Vector3 world)
    {
        // The three frames let the tap reach items and their first response run before the test
        // asserts.
        Lean.Touch.LeanTouch.SimulateTapAtWorld(world);
        Frames(3);
    }

    // Bob from his spawner, as the level holds him; no gravity stands in for the ground.
    static BobController Bob(Vector3 pos)
    {
        Physics2D.gravity = Vector2.zero;
        var spawner = new GameObject("BobSpawner");
        // The spawner is deactivated while BobSpawner is added, so the component's Awake runs only
        // on activation, after the position is set.
        spawner.SetActive(false);
        spawner.transform.position = pos;
        spawner.AddComponent<BobSpawner>();
        spawner.SetActive(true);
        // Assumes that activating the spawner has already created Bob and set this static
        // instance.
        return BobController.instance;
    }

    static void Move(Component c, Vector3 pos)
    {
        // Bob is teleported, not driven; the three frames give 2D physics time to report trigger
        // enter and exit.
        c.transform.position = pos;
        Frames(3);
    }

    [Fact]
    public void Trigger_sends_enter_and_exit_while_on_and_is_restored_at_a_checkpoint()
    {
        NewLevel();
        var t = Item<ItemTrigger>("trigger", Vector3.zero);
        Zone(t);
        var n = Listen(t, "OnBobEnter", "OnBobExit");
        var bob = Bob(new Vector3(5, 0, 0));
        // Two frames let the items and Bob run Start before Bob first moves.
        Frames(2);
        Move(bob, Vector3.zero);
        Move(bob, new Vector3(5, 0, 0));
        Assert.Equal(new[] { 1, 1 }, n);

        LevelCheckpointService.Instance.restoreType = LevelCheckpointService.RestoreType.All;
        // With RestoreType.All the checkpoint records the trigger's current switched-on state,
        // which RestoreToCheckpoint brings back after TurnOff.
        LevelCheckpointService.Instance.SetCheckpoint(null);
        t.TurnOff();
        Move(bob, Vector3.zero);
        // While switched off, the trigger must not count Bob's entry.
        Assert.Equal(1, n[0]);
        LevelCheckpointService.Instance.RestoreToCheckpoint();
        // Bob is already inside when the trigger comes back on, so leaving gives the second exit
        // and re-entering the second enter.
        Move(bob, new Vector3(5, 0, 0));
        Move(bob, Vector3.zero);
        Assert.Equal(new[] { 2, 2 }, n);
    }

    [Fact]
    public void Once_trigger_fires_one_time_and_a_fall_trigger_drops_Bob()
    {
        NewLevel();
        var once = Item<ItemTrigger>("once", Vector3.zero, ("once", true));
        Zone(once);
        var n = Listen(once, "OnBobEnter", "OnBobExit");
        var pit = Item<ItemTrigger>("pit", new Vector3(10, 0, 0), ("SpecialTriggerType", ItemTrigger.SpecialType.Fall));
        Zone(pit);
        Listen(pit);
        var bob = Bob(new Vector3(5, 0, 0));
        Frames(2);
        Move(bob, Vector3.zero);
        Move(bob, new Vector3(5, 0, 0));
        Move(bob, Vector3.zero);
        // A once trigger counts only the first enter and, as expected here, no exit at all.
        Assert.Equal(new[] { 1, 0 }, n);
        Assert.False(bob.isDead);
        Move(bob, new Vector3(10, 0, 0));
        Assert.True(bob.isDead);
        // Death comes first; the test expects the failed state within 3 seconds of the fall.
        Seconds(3f);
        Assert.True(bob.isFailed);
    }

    [Fact]
    public void Trigger_condition_picks_the_event_by_its_cyclic_value()
    {
        var c = Make("cond").AddComponent<ItemTriggerCondition>();
        // The fired index is the condition value modulo conditionCount: 0 gives 0, +4 gives 4 % 3
        // = 1, -2 gives 2, and setting 5 gives 5 % 3 = 2, hence 0, 1, 2, 2.
        c.conditionCount = 3;
        var fired = new List<int>();
        for (int i = 0; i < 3; i++) { int k = i; var e = new UnityEvent(); e.AddListener(() => fired.Add(k)); c.onCondition.Add(e); }
        c.DoTrigger();
        c.IncConditionValue(4);
        c.DoTrigger();
        c.DecConditionValue(2);
        c.DoTrigger();
        c.SetConditionValue(5);
        c.DoTrigger();
        Assert.Equal(new[] { 0, 1, 2, 2 }, fired);
        var none = Make("none").AddComponent<ItemTriggerCondition>();
        // A condition whose count was never set must return from IncConditionValue; the task is
        // given 2 seconds before the assertion fails.
        Assert.True(System.Threading.Tasks.Task.Run(() => none.IncConditionValue(1)).Wait(2000));
    }

    [Fact]
    public void Level_start_trigger_fires_when_the_level_starts()
    {
        NewLevel();
        var t = Item<ItemTriggerLevelEvents>("start", Vector3.zero);
        int n = 0;
        t.onLevelStart.AddListener(() => n++);
        // The start event does not fire on creation, only once a frame has run.
        Assert.Equal(0, n);
        Frames(1);
        Assert.Equal(1, n);
    }

    [Fact]
    public void Timer_fires_after_its_duration_again_unless_once_and_holds_while_paused()
    {
        NewLevel();
        var t = Item<ItemTimerTrigger>("timer", Vector3.zero, ("duration", 1f), ("once", false), ("onComplete", new UnityEvent()));
        Listen(t);
        int n = 0;
        t.onComplete.AddListener(() => n++);
        // One frame lets the timer initialise before StartTimer.
        Frames(1);
        t.StartTimer();
        Seconds(0.9f);
        Assert.Equal(0, n);
        // The timer fires between 0.9 and 1.1 seconds, matching its duration of 1.
        Seconds(0.2f);
        Assert.Equal(1, n);
        Level.Instance.PauseLevel();
        Seconds(2f);
        Assert.Equal(1, n);
        // PauseLevel toggles, so this second call resumes the level; paused time does not count,
        // and a timer that is not once starts over, firing again 1.1 seconds later.
        Level.Instance.PauseLevel();
        Seconds(1.1f);
        Assert.Equal(2, n);
        t.once = true;
        // Setting once while the timer runs still lets the current run finish, but no new run
        // starts after it.
        Seconds(1.1f);
        Assert.Equal(3, n);
        Seconds(2f);
        Assert.Equal(3, n);
    }

    [Fact]
    public void A_tapped_coin_glows_flies_to_the_HUD_and_is_counted_found()
    {
        NewLevel();
        var hud = Hud();
        var coin = Coin(new Vector3(1, 1, 0), ItemCoin.CoinColor.green);
        var n = Listen(coin, "Pressed");
        int counted = 0;
        StageManager.GetInstance().OnCoinCollect += (k, c) => counted = k;
        Frames(2);
        // A locked coin ignores the tap and stays uncollected.
        coin.Lock();
        Tap(coin.transform.position);
        Assert.False(coin.isCollected);
        coin.Unlock();
        Tap(coin.transform.position);
        Assert.True(coin.isCollected);
        Assert.Contains("Star3_Take", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
        // The count reaches StageManager only after the coin's flight to the HUD, 1.5 seconds
        // later in this test.
        Assert.Equal(0, counted);
        Seconds(1.5f);
        Assert.Equal(1, counted);
        Assert.Equal(new[] { ItemCoin.CoinColor.green }, StageManager.GetInstance().foundCoins);
        Assert.False(coin.transform.Find("graphics").gameObject.activeSelf);
        Assert.True(Vector3.Distance(coin.transform.position, hud.transform.position) < 1f);
        Assert.Equal(1, n[0]);
        // A collected coin ignores further taps, so Pressed stays at 1.
        Tap(coin.transform.position);
        Assert.Equal(1, n[0]);
    }

    [Fact]
    public void Coins_found_before_are_hidden_when_the_settings_say_so()
    {
        NewLevel();
        // With hideCollectedCoins on, a coin whose colour the saved level data lists as found is
        // hidden at start.
        Consts.Instance.hideCollectedCoins = true;
        LevelSaveManager.levelsData = new List<LevelSaveManager.LevelData> { new LevelSaveManager.LevelData { id = "0-0", foundCoins = new[] { ItemCoin.CoinColor.pink } } };
        var pink = Coin(new Vector3(1, 1, 0), ItemCoin.CoinColor.pink);
        var kept = Coin(new Vector3(2, 1, 0), ItemCoin.CoinColor.pink);
        // Set before the frames run, so Start already sees it; this coin stays although pink was
        // found.
        kept.dontRemoveOnStart = true;
        var blue = Coin(new Vector3(3, 1, 0), ItemCoin.CoinColor.blue);
        Frames(2);
        Assert.False(pink.gameObject.activeSelf);
        Assert.True(kept.gameObject.activeSelf);
        Assert.True(blue.gameObject.activeSelf);
    }

    [Fact]
    public void Bob_opens_the_chest_rejoices_and_its_coins_fly_to_the_HUD()
    {
        NewLevel();
        Hud();
        var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // The waits after opening line up with this setup: 0.5 seconds, when coin1 shows, and 1.5
        // seconds in all, when the chest counts as found.
        asset.SetAnimation("open", 1f, ("move_star", 0.5f));
        var chest = Item<ItemChest>("chest", new Vector3(3, 0, 0));
        var n = Listen(chest, "Pressed", "Unpressed");
        // The Chest-type trigger sits on the chest's own object and is registered as a second list
        // entry.
        list.list.Add(Add<ItemTrigger>(chest.gameObject, ("SpecialTriggerType", ItemTrigger.SpecialType.Chest)));
        chest.gameObject.AddComponent<FlipElement>();
        // Layer 2 is Unity's Ignore Raycast layer, so raycasts skip the trigger area while the 1
        // by 1 touch collider stays hittable.
        Zone(chest).layer = 2;
        Child(chest, "touch", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(1, 1);
        Add<SkeletonAnimation>(Child(chest, "graphics"), ("skeletonDataAsset", asset), ("_animationName", "open"));
        for (int i = 1; i <= 5; i++) Child(chest, "coins/coin" + i, typeof(SpriteRenderer));
        Child(chest, "hint", typeof(CanvasGroup));
        Child(chest, "hint/bubble", typeof(SkeletonGraphic));
        var bob = Bob(new Vector3(0, 0, 0));
        Frames(2);
        // A tap only presses the chest and shows its hint; Bob must reach the chest to open it.
        Tap(chest.transform.position);
        Assert.Equal(1, n[0]);
        var hint = chest.GetComponentInChildren<CanvasGroup>(true);
        Assert.True(hint.gameObject.activeSelf);
        Seconds(3f);
        // The hint hides again by itself within 3 seconds.
        Assert.False(hint.gameObject.activeSelf);

        Move(bob, chest.transform.position);
        Assert.True(chest.isCollected);
        Assert.Equal("Bob_rejoices_when_the_chest_opening", bob.bob_animation.AnimationName);
        Seconds(0.5f);
        Assert.True(chest.transform.Find("coins/coin1").gameObject.activeSelf);
        Assert.False(StageManager.GetInstance().foundChest);
        Seconds(1f);
        Assert.True(StageManager.GetInstance().foundChest);
        Assert.False(chest.transform.Find("coins/coin1").gameObject.activeSelf);
    }

    [Fact]
    public void Cannon_fires_pooled_balls_on_its_timer_and_a_cannon_facing_it_catches_them()
    {
        NewLevel();
        Make("Pool", null, typeof(Pool));
        Bob(new Vector3(-20, 10, 0));
        var a = Cannon(Vector3.zero, ("speed", 5f), ("BeforeShootTime", 0.5f), ("ShootTime", 2f));
        var b = Cannon(new Vector3(4, 0, 0), ("gunDirect", ItemCannon.Direct.LEFT), ("sleep", true));
        // The first shot leaves at 0.5 seconds, at speed 5 along +x.
        Seconds(0.6f);
        var ball = Object.FindObjectOfType<ItemBullet>();
        Assert.Equal(new Vector2(5, 0), ball.GetVelocity());
        Assert.Equal(1, Shots());
        Seconds(0.7f);
        // By 1.3 seconds the ball has covered the 4 units to cannon b, which has caught it and
        // hidden it.
        Assert.False(ball.gameObject.activeSelf);
        Assert.True(b.catching);
        Seconds(1f);
        Assert.False(b.catching);
        // After catching, b goes back to sleep.
        Assert.True(b.sleep);
        Seconds(0.5f);
        // The second shot comes at 2.5 seconds, 2 seconds after the first.
        Assert.Equal(2, Shots());
        Assert.True(ball.gameObject.activeSelf);
        // FindObjectsOfType finds only active objects, so exactly one active ball means the pooled
        // ball was reused.
        Assert.Single(Object.FindObjectsOfType<ItemBullet>());

        Level.Instance.PauseLevel();
        Seconds(3f);
        Assert.Equal(2, Shots());
        Level.Instance.PauseLevel();
        a.TurnOff();
        Seconds(3f);
        Assert.Equal(2, Shots());
        // Switch turns the cannon back on, and its first shot again waits BeforeShootTime, landing
        // inside 0.6 seconds.
        a.Switch();
        Seconds(0.6f);
        Assert.Equal(3, Shots());
        // TurnOn on a cannon already on keeps it firing every 2 seconds.
        a.TurnOn();
        Seconds(2f);
        Assert.Equal(4, Shots());
    }

    [Fact]
    public void A_ball_off_axis_or_from_the_side_crashes_on_a_cannon_and_goes_back_to_the_pool()
    {
        NewLevel();
        Make("Pool", null, typeof(Pool));
        Bob(new Vector3(-20, 10, 0));
        Cannon(Vector3.zero, ("speed", 5f), ("BeforeShootTime", 0.1f), ("ShootTime", 10f));
        // The receiver sits 0.3 units off the ball's path, so instead of catching the ball it is
        // struck by it.
        Cannon(new Vector3(4, 0.3f, 0), ("gunDirect", ItemCannon.Direct.LEFT), ("sleep", true));
        Seconds(1f);
        var ball = Object.FindObjectOfType<ItemBullet>();
        Assert.Equal(Vector2.zero, ball.GetVelocity());
        Assert.Contains("Bullet_Explosion", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
        Seconds(1f);
        // A ball that crashed stops at once and returns to the pool a second later.
        Assert.False(ball.gameObject.activeSelf);
    }

    [Fact]
    public void Mirror2_turns_a_ball_onto_an_axis_into_a_cannon_trigger_and_rotates_by_45_degrees()
    {
        NewLevel();
        Make("Pool", null, typeof(Pool));
        Bob(new Vector3(-20, 10, 0));
        // Fired at 0.1 seconds, the ball needs 3 / 5 = 0.6 seconds to reach the mirror at x = 3.
        Cannon(Vector3.zero, ("speed", 5f), ("BeforeShootTime", 0.1f), ("ShootTime", 10f));
        var mirror = Item<ItemMirror2>("mirror", new Vector3(3, 0, 0));
        Child(mirror, "big");
        Child(mirror, "small");
        var button = Child(mirror, "userButton");
        var rotated = Child(mirror, "base");
        rotated.transform.rotation = Quaternion.Euler(0, 0, 45);
        mirror.rotatedBase = rotated.transform;
        Add<BulletBaseItemReciver>(Child(mirror, "base/physics", typeof(BoxCollider2D)), ("myBaseItem", mirror));
        var zone = Make("zone", null, typeof(BoxCollider2D));
        zone.transform.position = new Vector3(3, -3, 0);
        zone.GetComponent<BoxCollider2D>().isTrigger = true;
        zone.GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
        var trigger = Add<ItemCannonTrigger>(zone, ("disableBulletOnTrigger", true), ("onCannonBallEnter", new UnityEvent()));
        int entered = 0;
        trigger.onCannonBallEnter.AddListener(() => entered++);
        Seconds(0.8f);
        var ball = Object.FindObjectOfType<ItemBullet>();
        Assert.Equal(0f, ball.GetVelocity().x, 3);
        // The base at 45 degrees turns the ball from +x to straight down at the same speed of 5.
        Assert.Equal(-5f, ball.GetVelocity().y, 3);
        // Once turned, the ball counts as the mirror's ball.
        Assert.Same(mirror, ball.ownerBaseItem);
        Seconds(0.7f);
        Assert.Equal(1, entered);
        // disableBulletOnTrigger makes the cannon trigger hide the ball as it enters.
        Assert.False(ball.gameObject.activeSelf);

        mirror.RotateBase();
        Seconds(0.5f);
        // RotateBase turns the base by 45 degrees within 0.5 seconds, from 45 to 0; the user
        // button is expected to end at 0 too.
        Assert.Equal(0f, Angle(rotated.transform), 1);
        Assert.Equal(0f, Angle(button.transform), 1);
    }

    [Fact]
    public void Old_mirror_bounces_a_ball_by_its_normal_into_a_brick_that_breaks()
    {
        NewLevel();
        Make("Pool", null, typeof(Pool));
        Bob(new Vector3(-20, 10, 0));
        Cannon(Vector3.zero, ("speed", 5f), ("BeforeShootTime", 0.1f), ("ShootTime", 10f));
        var mirror = Item<ItemMirror>("mirror", new Vector3(3, 0, 0));
        // The vect child sits at offset (-0.7, 0.7) from the mirror, and a ball arriving along +x
        // is expected to leave along +y.
        Child(mirror, "vect").transform.position = new Vector3(2.3f, 0.7f, 0);
        Child(mirror, "physics", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        var brick = Item<ItemBreakableBrick>("brick", new Vector3(3, 3, 0), ("OnDestroyEvent", new UnityEvent()));
        Child(brick, "graphics", typeof(SkeletonAnimation));
        Child(brick, "physics", typeof(BoxCollider2D));
        int broken = 0;
        brick.OnDestroyEvent.AddListener(() => broken++);
        Seconds(0.8f);
        var ball = Object.FindObjectOfType<ItemBullet>();
        Assert.Equal(0f, ball.GetVelocity().x, 3);
        Assert.Equal(5f, ball.GetVelocity().y, 3);
        Seconds(0.7f);
        // The hit is applied directly, and the test expects one break event and the destroy
        // animation.
        brick.BulletHit();
        Assert.Equal(1, broken);
        Assert.Equal("destroy", brick.transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName);
        Seconds(1.1f);
        // After Destroy, Unity's overloaded == reports the destroyed brick as null.
        Assert.True(brick == null);
        Assert.False(ball.gameObject.activeSelf);

        mirror.RotateEvent();
        Seconds(1f);
        // RotateEvent is expected to turn the mirror to 90 degrees within 1 second.
        Assert.Equal(90f, mirror.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void Barrel_gun_catches_Bob_swings_and_fires_him_on_a_tap()
    {
        NewLevel();
        var gun = Item<ItemBarrelGun>("barrel", new Vector3(3, 0, 0), ("LeftAngle", 45f), ("RightAngle", -45f));
        Zone(gun).layer = 2;
        Child(gun, "touch", typeof(BoxCollider2D));
        Child(gun, "aim").transform.localPosition = Vector3.up;
        gun.aimTransform = gun.transform.Find("aim");
        Listen(gun);
        var bob = Bob(Vector3.zero);
        Frames(2);
        // Bob enters near the gun, not at its centre, and is snapped onto it.
        Move(bob, new Vector3(3, 0.2f, 0));
        Assert.Equal(gun.transform.position, bob.transform.position);
        Assert.False(bob.bob_animation.gameObject.activeSelf);
        Assert.True(bob.isDisableBob);
        Seconds(2f);
        float angle = Angle(gun.transform);
        // While Bob is inside, the gun swings between RightAngle and LeftAngle; the bound is 46 to
        // allow 1 degree of error.
        Assert.True(angle != 0 && Mathf.Abs(angle) <= 46, angle.ToString());
        Tap(gun.transform.position);
        Assert.True(bob.bob_animation.gameObject.activeSelf);
        Vector3 aim = (gun.aimTransform.position - gun.transform.position).normalized;
        // A dot product above 0.9 keeps Bob's launch direction within about 26 degrees of the aim
        // point.
        Assert.True(Vector2.Dot(bob.rigid_circle.velocity.normalized, aim) > 0.9f);
        Assert.True(bob.isDisableBob);
        Seconds(0.6f);
        // Bob stays disabled for a short time after launch and regains control within 0.6 seconds.
        Assert.False(bob.isDisableBob);
    }

    [Fact]
    public void Bob_takes_the_bonus_key_the_HUD_key_lights_and_its_events_fire()
    {
        NewLevel();
        var hudKey = Child(Make("UILevel").transform, "top_left/bonuskey", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
        hudKey.color = new Color(0, 0, 0, 1);
        var key = Item<ItemBonusKey>("key", new Vector3(3, 0, 0));
        Zone(key);
        var fired = Listen(key, "OnBobEnter");
        var later = new UnityEvent();
        later.AddListener(() => fired[0] += 10);
        // ItemEvents[0] is the OnBobEnter group that Listen built; this second step runs 0.5
        // seconds after the first.
        key.GetComponent<BaseLevelItem>().ItemEvents[0].EventSequence.Add(new BaseLevelItem.ItemEventsSequence { delay = 0.5f, events = later });
        var bob = Bob(Vector3.zero);
        Frames(2);
        Assert.False(Level.Instance.Bonuses.FoundKey);
        Move(bob, key.transform.position);
        Assert.Equal(Color.white, hudKey.color);
        Assert.True(Level.Instance.Bonuses.FoundKey);
        Assert.False(key.transform.Find("physics").gameObject.activeInHierarchy);
        // Only the first step has fired on entry, adding 1; the delayed step adds 10, giving 11.
        Assert.Equal(1, fired[0]);
        Seconds(0.5f);
        Assert.Equal(11, fired[0]);
    }

    [Fact]
    public void Balls_crash_on_each_other_freeze_while_paused_and_a_ball_knocks_Bob_down()
    {
        NewLevel();
        Make("Pool", null, typeof(Pool));
        var bob = Bob(new Vector3(5, 5, 0));
        Cannon(Vector3.zero, ("speed", 5f), ("BeforeShootTime", 0.1f), ("ShootTime", 10f));
        Cannon(new Vector3(4, 0, 0), ("speed", 5f), ("BeforeShootTime", 0.1f), ("ShootTime", 10f), ("gunDirect", ItemCannon.Direct.LEFT));
        // This third ball travels along y = 5 toward Bob, 5 units away, reaching him about 1
        // second after it is fired at 0.1.
        Cannon(new Vector3(0, 5, 0), ("speed", 5f), ("BeforeShootTime", 0.1f), ("ShootTime", 10f));
        Seconds(0.3f);
        var balls = Object.FindObjectsOfType<ItemBullet>();
        Assert.Equal(3, balls.Length);
        Level.Instance.PauseLevel();
        // The test assumes balls[2] is that third cannon's ball; pausing sets a ball's velocity to
        // zero, and resuming restores it.
        Assert.Equal(Vector2.zero, balls[2].GetVelocity());
        Seconds(1f);
        Level.Instance.PauseLevel();
        Assert.Equal(new Vector2(5, 0), balls[2].GetVelocity());
        Seconds(0.5f);
        Assert.Equal(Vector2.zero, balls[0].GetVelocity());
        Assert.Equal(Vector2.zero, balls[1].GetVelocity());
        // The two facing balls close at 10 units per second over 4 units and crash into each
        // other, each playing one explosion.
        Assert.Equal(2, DarkTonic.MasterAudio.MasterAudio.PlayedSounds.FindAll(x => x == "Bullet_Explosion").Count);
        Assert.False(bob.isDead);
        // Paused time does not count: 0.8 running seconds have passed, too soon for the third
        // ball, and by 1.1 seconds it has reached Bob.
        Seconds(0.3f);
        Assert.True(bob.isDead);
        Assert.Equal(Vector2.zero, balls[2].GetVelocity());
        Seconds(1f);
        // Every ball has returned to the pool, so no active ItemBullet is left.
        Assert.Empty(Object.FindObjectsOfType<ItemBullet>());
    }

    [Fact]
    public void A_coin_tapped_with_no_HUD_glows_but_stays_uncollected_and_a_trigger_without_physics_ignores_Bob()
    {
        NewLevel();
        var coin = Coin(new Vector3(1, 1, 0), ItemCoin.CoinColor.blue);
        Listen(coin);
        var t = Item<ItemTrigger>("trigger", new Vector3(4, 0, 0));
        Zone(t);
        var n = Listen(t, "OnBobEnter");
        var bob = Bob(Vector3.zero);
        Frames(2);
        Tap(coin.transform.position);
        Assert.Contains("Star1_Take", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
        // Without a HUD the coin plays its sound and glow but is not collected.
        Assert.False(coin.isCollected);
        Assert.Equal("light_for_money_take", coin.transform.Find("graphics/graphicsOver").GetComponent<SkeletonAnimation>().AnimationName);
        // With its physics off, the trigger misses Bob's entry; enabling it again with Bob inside
        // reports the entry within two frames.
        t.DisablePhysics();
        Move(bob, t.transform.position);
        Assert.Equal(0, n[0]);
        t.EnablePhysics();
        Frames(2);
        Assert.Equal(1, n[0]);
    }
}
