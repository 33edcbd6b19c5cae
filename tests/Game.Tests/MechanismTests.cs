/*
 * Builds level mechanisms in a scene and checks their behaviour from outside. Each item is made
 * through Item, which gives it a BaseLevelItem whose named event groups record into the fired
 * list. Begin then hands the collected items to a BaseItemList and clears whatever fired during
 * start-up. Taps go through LeanTouch's simulated world tap, Bob enters through a BobSpawner, and
 * sound checks read MasterAudio.PlayedSounds. Order matters: items must be created and configured
 * before Begin, because Begin passes the items list as it stands then, and fired only counts
 * events raised after it.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Lean.Touch;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// Level items II: moving platforms, buttons, lever, bricks, tubes, doors, box, spring, fire, decorations.
public class MechanismTests : Scene
{
    /// <summary>
    /// Part component sets for Child: a plain collider, a Spine skeleton or a sprite. Trigger pairs
    /// TriggerExtension with its collider and is used on the physics parts of the plate, spring,
    /// fire and disappearing box.
    /// </summary>
    static readonly Type[] Box = { typeof(BoxCollider2D) }, Skel = { typeof(SkeletonAnimation) }, Sprite = { typeof(SpriteRenderer) };
    static readonly Type[] Trigger = { typeof(TriggerExtension), typeof(BoxCollider2D) };
    /// <summary>
    /// Names of event groups in the order they fired, filled by the listeners Item attaches; it is
    /// compared whole with Assert.Equal, so both order and repeats count.
    /// </summary>
    readonly List<string> fired = new List<string>();
    /// <summary>
    /// Every item made through Item, in creation order; Begin hands this list to the BaseItemList,
    /// so an item made after Begin, or made without Item (the coin, the bare lift), is not in it.
    /// </summary>
    readonly List<BaseItem> items = new List<BaseItem>();
    /// <summary>
    /// One shared sound log; tests check only membership or the last entry, so a sound played by an
    /// earlier step in the same test still satisfies Contains.
    /// </summary>
    static List<string> Sounds => MasterAudio.PlayedSounds;

    public MechanismTests()
    {
        // Every test starts with a main camera tagged MainCamera, which is what Camera.main looks
        // up, and a Level object, before any item is built.
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Make("Level", null, typeof(Level));
    }

    // An item as its prefab holds it: the script, its BaseLevelItem with the designer's events, its named parts.
    T Item<T>(string name, float x, float y, string[] events, params (string path, Type[] parts)[] children) where T : BaseItem
    {
        var go = Make(name);
        go.transform.position = new Vector3(x, y);
        foreach (var (path, parts) in children) Child(go.transform, path, parts);
        var groups = new List<BaseLevelItem.ItemEventsGroup>();
        // A null events array yields an item with no groups.
        foreach (var e in events ?? new string[0])
        {
            var ev = new UnityEvent();
            // The foreach variable is fresh on each pass in C# 5 and later, so each listener
            // records its own group name, not the last one.
            ev.AddListener(() => fired.Add(e));
            // Each named group holds one sequence carrying that single event.
            groups.Add(new BaseLevelItem.ItemEventsGroup { name = e, EventSequence = { new BaseLevelItem.ItemEventsSequence { events = ev } } });
        }
        // BaseLevelItem goes on first with events switched on, the groups, and item_content set to
        // the item's own object; T is then added to the same object.
        Add<BaseLevelItem>(go, ("IsEvents", true), ("ItemEvents", groups), ("item_content", go));
        var item = Add<T>(go);
        items.Add(item);
        return item;
    }

    static GameObject Child(Transform root, string path, Type[] parts = null)
    {
        // Walks the slash path one name at a time, reusing a child that already exists and making
        // any missing one. For example, "physics/top" added after "physics" goes under the
        // existing physics object, and "cover/mark" makes cover and then mark inside it.
        foreach (var n in path.Split('/')) root = root.Find(n) ?? Make(n, root).transform;
        // Components go only on the last object of the path; null parts leaves that object bare.
        foreach (var t in parts ?? new Type[0]) root.gameObject.AddComponent(t);
        return root.gameObject;
    }

    // The level starts as Level.Start does: its item list wakes the items, then the start event starts them.
    void Begin()
    {
        Add<BaseItemList>(Make("Items"), ("list", items));
        Frames(2);
        // Events raised while the items start are dropped, so each test's fired list starts empty.
        fired.Clear();
    }

    static void Tap(float x, float y)
    {
        LeanTouch.SimulateTapAtWorld(new Vector3(x, y));
        // Each tap is followed by four frames, so callers can assert right after Tap without
        // waiting themselves.
        Frames(4);
    }

    static Rigidbody2D Body(GameObject go, RigidbodyType2D type)
    {
        var rb = go.AddComponent<Rigidbody2D>();
        rb.bodyType = type;
        // Gravity is off on the body itself; its type decides whether physics moves it (Dynamic),
        // only code does (Kinematic), or nothing does (Static).
        rb.gravityScale = 0;
        return rb;
    }

    // Bob as the level's spawner brings him; no gravity stands in for the ground he rolls on.
    static BobController Bob(float x, float y)
    {
        // Zeroing Physics2D.gravity changes the whole physics world for the rest of the test, not
        // just Bob.
        Physics2D.gravity = Vector2.zero;
        var spawner = Make("BobSpawner");
        // A component added to an inactive object gets no Awake until the object is activated, so
        // the spawner first runs with its position already set.
        spawner.SetActive(false);
        spawner.transform.position = new Vector3(x, y);
        spawner.AddComponent<BobSpawner>();
        spawner.SetActive(true);
        // Relies on the spawner having set BobController.instance by the time SetActive returns.
        return BobController.instance;
    }

    static Transform Path(params float[] xy)
    {
        var path = Make("Path").transform;
        // Reads x,y pairs: i steps by 2 and i/2 names the points p0, p1 and so on. For example,
        // Path(0,0,3,0) gives p0 at (0,0) and p1 at (3,0). The array must hold whole pairs.
        for (int i = 0; i < xy.Length; i += 2) Make("p" + i / 2, path).transform.position = new Vector3(xy[i], xy[i + 1]);
        return path;
    }

    // A platform: its body on the item, touch and physics colliders, graphics; moving along the path at speed 2.
    T Platform<T>(string name, Transform path, params (string, Type[])[] more) where T : ItemMovablePlatform
    {
        // Every platform gets these three parts, and the caller's extra parts are appended; Child
        // reuses any part of a path that already exists.
        var children = new List<(string, Type[])> { ("touch", Box), ("physics", Box), ("graphics", Skel) };
        children.AddRange(more);
        // The platform starts on the path's first point and carries StartMoving and EndMoving
        // groups.
        var p = Item<T>(name, path.GetChild(0).position.x, path.GetChild(0).position.y, new[] { "StartMoving", "EndMoving" }, children.ToArray());
        // The plate test also tags its bare lift Items, and that lift does press the plate.
        p.gameObject.tag = "Items";
        Body(p.gameObject, RigidbodyType2D.Kinematic);
        p.PathContainer = path;
        p.speed = 2;
        return p;
    }

    static float X(Component c) => c.transform.position.x;
    static float Y(Component c) => c.transform.position.y;
    /// <summary>
    /// Reads the current animation name on the named child's skeleton; it throws if that child is
    /// missing.
    /// </summary>
    static string Anim(Component c, string child) => c.transform.Find(child).GetComponent<SkeletonAnimation>().AnimationName;

    [Fact]
    public void StoneMovesOnTapToItsLastPointAndBackNextTap()
    {
        // Two points three units apart at speed 2; the test waits three seconds before expecting
        // the stone at rest on the last point.
        var stone = Platform<ItemMovableStone>("Stone", Path(0, 0, 3, 0));
        stone.soundName = "Stone_Moving";
        Begin();
        Tap(0, 0);
        Seconds(3);
        Assert.Equal(3f, X(stone), 3);
        Assert.Equal(new[] { "StartMoving", "EndMoving" }, fired);
        Assert.Contains("Stone_Moving", Sounds);
        // One more second passes before the idle "static" animation is expected.
        Seconds(1);
        Assert.Equal("static", Anim(stone, "graphics"));
        // Tapping the stone at its new place sends it back to the first point.
        Tap(3, 0);
        Seconds(3);
        Assert.Equal(0f, X(stone), 3);
    }

    [Fact]
    public void PlatformHoldsWhilePausedAndStartMoveWorksWithoutTap()
    {
        var stone = Platform<ItemMovableStone>("Stone", Path(0, 0, 3, 0));
        Begin();
        // StartMove sets it going with no tap.
        stone.StartMove();
        Seconds(0.5f);
        // The test treats PauseLevel as a toggle: this call pauses, and the next call resumes.
        Level.Instance.PauseLevel();
        Frames(1);
        // The position is read one frame after pausing, and it must not change through a whole
        // second.
        float x = X(stone);
        Seconds(1);
        Assert.Equal(x, X(stone));
        // A tap on the stone while it is paused adds no second StartMoving: after the resume the
        // fired list still holds one start and one end.
        Tap(x, 0);
        Level.Instance.PauseLevel();
        Seconds(3);
        Assert.Equal(3f, X(stone), 3);
        Assert.Equal(new[] { "StartMoving", "EndMoving" }, fired);
    }

    [Fact]
    public void FlowerAndItemMoveOnTapElevatorOnStartMove()
    {
        var flower = Platform<ItemMovableFlower>("Flower", Path(0, 0, 0, 2));
        var item = Platform<ItemMovableItem>("Crate", Path(3, 0, 3, -2));
        // The flower path goes up, the crate path down and the elevator path up, each two units.
        var lift = Platform<ItemMovableElevator>("Lift", Path(-3, 0, -3, 2));
        Begin();
        Tap(0, 0);
        Tap(3, 0);
        // The elevator is tapped like the others but is expected not to move on tap: its Y is
        // still exactly 0 two seconds later.
        Tap(-3, 0);
        Seconds(2);
        Assert.Equal(0f, Y(lift));
        lift.StartMove();
        Seconds(2);
        Assert.Equal(2f, Y(flower), 3);
        Assert.Equal(-2f, Y(item), 3);
        Assert.Equal(2f, Y(lift), 3);
        // No soundName is set on the flower, yet Flower_Moving is expected.
        Assert.Contains("Flower_Moving", Sounds);
    }

    [Fact]
    public void BobStandingOnPlatformGetsItsVelocity()
    {
        // A child under the lift's physics part carries a PlatformPhysicsControl, made a trigger
        // and linked to the lift's body.
        var lift = Platform<ItemMovableElevator>("Lift", Path(0, 0, 0, 4), ("physics/top", new[] { typeof(BoxCollider2D), typeof(PlatformPhysicsControl) }));
        var top = lift.transform.Find("physics/top");
        top.GetComponent<BoxCollider2D>().isTrigger = true;
        top.GetComponent<PlatformPhysicsControl>().myRb = lift.GetComponent<Rigidbody2D>();
        // Bob starts half a unit above the lift's start.
        var bob = Bob(0, 0.5f);
        Begin();
        lift.StartMove();
        Seconds(0.5f);
        Assert.True(lift.GetComponent<Rigidbody2D>().velocity.y > 1f);
        // Once the lift is moving upward faster than 1, Bob's circle body must carry exactly the
        // same vertical velocity.
        Assert.Equal(lift.GetComponent<Rigidbody2D>().velocity.y, bob.rigid_circle.velocity.y);
        bob.transform.position = top.position + new Vector3(0, 0.95f); // his sensor leaves the top, his touch box stays on it
        Frames(1);
        Assert.Contains(bob.GetComponent<Rigidbody2D>(), top.GetComponent<PlatformPhysicsControl>().myObjects);
        // Three units above the top clears both of Bob's colliders, and the control's list must
        // then be empty.
        bob.transform.position = top.position + new Vector3(0, 3);
        Frames(1);
        Assert.Empty(top.GetComponent<PlatformPhysicsControl>().myObjects);
    }

    [Fact]
    public void TapButtonFiresPressedThenUnpressedOnRelease()
    {
        var button = Item<BaseUIItem>("Button", 0, 0, new[] { "Pressed", "Unpressed" }, ("touch", Box), ("graphics", Skel));
        Begin();
        // With default settings one tap fires both groups and the button ends released.
        Tap(0, 0);
        Frames(2);
        Assert.Equal(new[] { "Pressed", "Unpressed" }, fired);
        Assert.False(button.isPressed);
        // With return off, the next tap leaves the button pressed and in its "turn on" animation.
        button.SetReturn(false);
        Tap(0, 0);
        Frames(2);
        Assert.True(button.isPressed);
        Assert.Equal("turn on", Anim(button, "graphics"));
    }

    [Fact]
    public void BoxLocksTheButtonBehindUntilOpened()
    {
        var button = Item<BaseUIItem>("Button", 0, 0, new[] { "Pressed" }, ("touch", Box), ("graphics", Skel));
        // The box sits on the button's spot and names the button as the object behind it.
        var box = Item<ItemBox>("Box", 0, 0, null, ("graphics", Skel), ("mark", Skel), ("touchMask", null));
        box.objBehind = button.gameObject;
        Begin();
        // While the box is closed a tap on the shared spot fires nothing.
        Tap(0, 0);
        Assert.Empty(fired);
        box.Open();
        // Open hides the touch mask at once; the "open" animation is only expected after 1.5 s.
        Assert.False(box.transform.Find("touchMask").gameObject.activeSelf);
        Seconds(1.5f);
        Assert.Equal("open", Anim(box, "graphics"));
        Tap(0, 0);
        Assert.Equal(new[] { "Pressed" }, fired);
        // Switching an open box closes it and makes the button inactive again.
        box.Switch();
        Assert.False(button.IsActiveButton);
        Assert.Equal(ItemBox.State.close, box.state);
    }

    [Fact]
    public void BoxOpensAndLocksTheCoinBehind()
    {
        var coin = Make("Coin").AddComponent<ItemCoin>();
        var box = Item<ItemBox>("Box", 0, 0, null, ("graphics", Skel), ("mark", Skel), ("touchMask", null));
        box.objBehind = coin.gameObject;
        // The box starts open, so the coin behind it starts unlocked and Close locks it; Get reads
        // the coin's locked field.
        box.state = ItemBox.State.open;
        Begin();
        Assert.False(Get<bool>(coin, "locked"));
        box.Close();
        Assert.True(Get<bool>(coin, "locked"));
    }

    ItemPhysicButton Plate()
    {
        var plate = Item<ItemPhysicButton>("Plate", 0, 0, new[] { "Pressed", "Unpressed" }, ("graphics", Skel), ("cover/mark", Skel), ("physics", Trigger));
        plate.transform.Find("physics").GetComponent<BoxCollider2D>().isTrigger = true;
        // As a return button, the plate is expected to unpress when the last body leaves it.
        plate.IsReturnButton = true;
        return plate;
    }

    [Fact]
    public void PlatePressedWhileBobStandsOnIt()
    {
        var plate = Plate();
        // Bob is spawned five units away and moved onto the plate only after Begin, so the press
        // happens after fired is cleared.
        var bob = Bob(5, 0);
        Begin();
        bob.transform.position = Vector3.zero;
        Frames(3);
        Assert.True(plate.isPressed);
        Assert.Contains("ButtonGround_On", Sounds);
        bob.transform.position = new Vector3(5, 0);
        Frames(3);
        Assert.False(plate.isPressed);
        Assert.Equal(new[] { "Pressed", "Unpressed" }, fired);
        Assert.Contains("ButtonGround_Off", Sounds);
    }

    [Fact]
    public void PlateIsPressedByPhysicsItemsAndPlatformsNotByWalls()
    {
        var plate = Plate();
        var wall = Make("Wall", null, typeof(BoxCollider2D));
        // A static wall overlapping the plate must not press it.
        Body(wall, RigidbodyType2D.Static);
        Begin();
        Frames(3);
        Assert.False(plate.isPressed);
        var crate = Make("Crate", null, typeof(BoxCollider2D));
        // A dynamic crate on the plate presses it, and destroying the crate releases it.
        Body(crate, RigidbodyType2D.Dynamic);
        Frames(3);
        Assert.True(plate.isPressed);
        UnityEngine.Object.Destroy(crate);
        Frames(3);
        Assert.False(plate.isPressed);
        Make("Pool", null, typeof(Pool));
        // A pooled projectile falls onto the plate at speed 5 and is expected to explode; it
        // presses and releases the plate once, which gives the second Pressed/Unpressed pair.
        var ball = Pool.instance.GetPoolObj("cannonProjectile", new Vector3(0, 1), Quaternion.identity).GetComponent<ItemBullet>();
        ball.Go(null);
        ball.SetVelocity(new Vector2(0, -5));
        Seconds(0.3f);
        Assert.Contains("Bullet_Explosion", Sounds);
        Assert.False(plate.isPressed);
        Assert.Equal(new[] { "Pressed", "Unpressed", "Pressed", "Unpressed" }, fired);
        // A bare elevator tagged Items with a kinematic body presses the plate through its
        // physics/box collider.
        var lift = Make("Lift");
        lift.tag = "Items";
        lift.AddComponent<ItemMovableElevator>();
        Body(lift, RigidbodyType2D.Kinematic);
        Child(lift.transform, "physics/box", Box);
        Frames(3);
        Assert.True(plate.isPressed);
    }

    [Fact]
    public void LeverFlipsOnTapUnlessLocked()
    {
        var lever = Item<ItemLever>("Lever", 0, 0, new[] { "Switched" }, ("touch", Box), ("graphics", Skel), ("part", Skel));
        Begin();
        Tap(0, 0);
        Seconds(0.5f);
        // One tap turns the lever to Left and its part to 325 degrees within half a second.
        Assert.Equal(ItemLever.SideType.Left, lever.Side);
        Assert.Equal(325f, lever.transform.Find("part").localEulerAngles.z, 2);
        Assert.Equal(new[] { "Switched" }, fired);
        Assert.Contains("LeverOne_Down", Sounds);
        // A locked lever ignores the tap; once unlocked, the next tap turns it Right.
        lever.SetLocked(true);
        Tap(0, 0);
        Assert.Equal(ItemLever.SideType.Left, lever.Side);
        lever.SetLocked(false);
        Tap(0, 0);
        Assert.Equal(ItemLever.SideType.Right, lever.Side);
    }

    ItemMagicBrick Brick(string name, float x) => Item<ItemMagicBrick>(name, x, 0, new[] { "SwitchBrick" }, ("touch", Box), ("physics", Box), ("graphics", Skel));
    /// <summary>
    /// A brick counts as solid while its physics child is active.
    /// </summary>
    static bool Solid(ItemMagicBrick b) => b.transform.Find("physics").gameObject.activeSelf;

    [Fact]
    public void MagicBricksSwapOnTapAndComeBackAtCheckpoint()
    {
        ItemMagicBrick a = Brick("BrickA", 0), b = Brick("BrickB", 3);
        // The bricks point at each other; B starts inactive, so A is the solid one.
        a.other = b;
        b.other = a;
        b.isActive = false;
        var cp = Make("Checkpoint").AddComponent<ItemCheckpoint>();
        // Each checkpoint list holds one event, and both bricks hang their save and restore hooks
        // on it.
        cp.OnSaveEvents = new List<UnityEvent> { new UnityEvent() };
        cp.OnRestoreEvents = new List<UnityEvent> { new UnityEvent() };
        foreach (var brick in new[] { a, b })
        {
            cp.OnSaveEvents[0].AddListener(brick.CheckpointSave);
            cp.OnRestoreEvents[0].AddListener(brick.CheckpointRestore);
        }
        Begin();
        // The checkpoint is set after Begin, with A solid and B not.
        LevelCheckpointService.Instance.SetCheckpoint(cp);
        // Tapping the inactive B leaves A solid.
        Tap(3, 0);
        Assert.True(Solid(a));
        // Tapping A swaps them: A stops being solid, B becomes solid and touchable and plays
        // "appears", and fired then holds two SwitchBrick entries.
        Tap(0, 0);
        Assert.False(Solid(a));
        Assert.True(Solid(b));
        Assert.True(b.transform.Find("touch").gameObject.activeSelf);
        Assert.Equal("appears", Anim(b, "graphics"));
        Assert.Equal(new[] { "SwitchBrick", "SwitchBrick" }, fired);
        // Restoring brings back the checkpoint state: A solid with "unit_has", B not solid.
        LevelCheckpointService.Instance.RestoreToCheckpoint();
        Assert.True(Solid(a));
        Assert.Equal("unit_has", Anim(a, "graphics"));
        Assert.False(Solid(b));
    }

    [Fact]
    public void MagicBrickWithoutPairHidesItself()
    {
        var brick = Brick("Brick", 0);
        Begin();
        // A brick with no other brick deactivates its own object at start.
        Assert.False(brick.gameObject.activeSelf);
    }

    ItemInstantTeleport Tube(string name, float x)
    {
        var tube = Item<ItemInstantTeleport>(name, x, 0, null, ("portal", Sprite), ("trigger", Sprite));
        tube.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        // Set fills the private portal and trigger point fields with the two child parts.
        Set(tube, "portalPoint", tube.transform.Find("portal"));
        Set(tube, "triggerPoint", tube.transform.Find("trigger"));
        // Entering, staying and exit-scaling each last 0.2 s, and the scale limit is 0.3.
        tube.enteringTime = tube.stayingTime = tube.exitingScaleTime = 0.2f;
        tube.scaleLimit = 0.3f;
        return tube;
    }

    [Fact]
    public void TubeTakesBobInAndPutsHimOutOfItsPairFullSize()
    {
        ItemInstantTeleport a = Tube("TubeA", 0), b = Tube("TubeB", 6);
        a.connectedTeleport = b;
        // A leads to B, and B is set exit-only.
        b.mainType = ItemInstantTeleport.TeleportType.onlyExit;
        var bob = Bob(-2, 0);
        var jump = bob.GetComponent<JumpAbility>();
        // Jumping is turned off before the trip; the tube is expected to turn it back on.
        jump.CanUseAbility = false;
        // Bob rolls right at speed 2 from two units left of tube A.
        bob.rigid_circle.velocity = new Vector2(2, 0);
        Begin();
        // Waits up to 300 frames for the tube to block Bob and up to 300 more for it to release
        // him; each loop stops as soon as the state flips.
        for (int i = 0; i < 300 && !bob.isBlocked; i++) Frames(1);
        Assert.True(bob.isBlocked);
        for (int i = 0; i < 300 && bob.isBlocked; i++) Frames(1);
        Assert.False(bob.isBlocked);
        // On release Bob must be at B's X to one decimal place, at full scale.
        Assert.Equal(6f, X(bob), 1);
        Assert.Equal(Vector3.one, bob.transform.localScale);
        Assert.True(jump.CanUseAbility);
        Assert.Contains("Teleporting_Tube", Sounds);
        Seconds(1);
        bob.transform.position = new Vector3(-0.6f, 0); // standing still at the tube's mouth
        for (int i = 0; i < 300 && !bob.isBlocked; i++) Frames(1);
        Assert.True(bob.isBlocked);
        for (int i = 0; i < 300 && bob.isBlocked; i++) Frames(1);
        Assert.Equal(6f, X(bob), 1);
    }

    ItemTiledDoorSwitch Door()
    {
        var door = Item<ItemTiledDoorSwitch>("Door", 0, 0, new[] { "Switched" }, ("door/graphics", Sprite), ("door/physics", Box), ("cover/mark", Skel));
        // Closed, the collider is centred at x 1 and is 2 wide; open, it is 0 wide. The thickness
        // is 0.47 in both.
        door.posColliderClose = new Vector2(1, 0);
        door.sizeColliderClose = new Vector2(2, 0.47f);
        door.sizeColliderOpen = new Vector2(0, 0.47f);
        return door;
    }

    static Transform DoorCollider(ItemTiledDoor d) => d.transform.Find("door/physics");
    static Vector2 DoorSize(ItemTiledDoor d) => d.transform.Find("door/graphics").GetComponent<SpriteRenderer>().size;

    [Fact]
    public void DoorClosesAndOpensInItsTimeResizingSpriteAndCollider()
    {
        var door = Door();
        Begin();
        // The door starts open, with a sprite width of 0.
        Assert.Equal(new Vector2(0, 0.47f), DoorSize(door));
        door.closeDoor();
        Seconds(0.1f);
        // After 0.1 s the collider is partway: the ranges are centred on half of the full values 2
        // (scale) and 1 (position).
        Assert.InRange(DoorCollider(door).localScale.x, 0.5f, 1.5f);
        Assert.InRange(DoorCollider(door).localPosition.x, 0.25f, 0.75f);
        Seconds(0.3f);
        Assert.Equal(new Vector2(2, 0.47f), DoorSize(door));
        // After 0.4 s in all the door is fully closed: sprite 2 wide, collider at x 1 and enabled.
        Assert.Equal(new Vector3(1, 0), DoorCollider(door).localPosition);
        Assert.True(DoorCollider(door).GetComponent<BoxCollider2D>().enabled);
        door.openDoor();
        Seconds(0.1f);
        Assert.InRange(DoorCollider(door).localScale.x, 0.5f, 1.5f);
        Seconds(0.3f);
        Assert.Equal(new Vector2(0, 0.47f), DoorSize(door));
        // Fully open, the collider is disabled; each open and each close adds one Switched.
        Assert.False(DoorCollider(door).GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(new[] { "Switched", "Switched" }, fired);
        door.sizeColliderClose = new Vector2(0.3f, 0.47f); // shorter than it is thick: the width still grows
        door.closeDoor();
        Seconds(0.1f);
        Assert.InRange(DoorCollider(door).localScale.x, 0.01f, 0.3f);
    }

    [Fact]
    public void SwitchTogglesDoorBySpeedWithSoundsAndLocksWhenAsked()
    {
        var door = Door();
        door.toLockOnClose = true;
        Begin();
        // SwitchDoor plays Door_Left at once.
        door.SwitchDoor();
        Assert.Equal("Door_Left", Sounds[^1]);
        Seconds(0.5f);
        // The width is 0.8 after half a second, well short of the 2 that closeDoor reached in 0.4
        // s, so a switched door moves more slowly.
        Assert.Equal(0.8f, DoorSize(door).x, 1);
        Seconds(1);
        Assert.Equal(new Vector2(2, 0.47f), DoorSize(door));
        // The second switch plays Door_Right, yet with toLockOnClose set the door stays closed at
        // full width.
        door.SwitchDoor();
        Assert.Equal("Door_Right", Sounds[^1]);
        Seconds(1.5f);
        Assert.False(door.isOpened);
        Assert.Equal(new Vector2(2, 0.47f), DoorSize(door));
    }

    [Fact]
    public void DoorHoldsWhileLevelPaused()
    {
        var door = Door();
        Begin();
        Level.Instance.PauseLevel();
        // A close asked for while paused leaves the width at 0 for a full second; after the
        // resume, half a second reaches the full 2.
        door.closeDoor();
        Seconds(1);
        Assert.Equal(0f, DoorSize(door).x);
        Level.Instance.PauseLevel();
        Seconds(0.5f);
        Assert.Equal(2f, DoorSize(door).x);
    }

    [Fact]
    public void SpringLaunchesWhatStandsOnIt()
    {
        var spring = Item<ItemSpring>("Spring", 0, 0, null, ("physics", Trigger), ("graphics", Skel));
        spring.transform.Find("physics").GetComponent<BoxCollider2D>().isTrigger = true;
        // The spring's impulse is straight up at 8.
        spring.ImpulseVector = new Vector2(0, 8);
        var crate = Body(Make("Crate", null, typeof(BoxCollider2D)), RigidbodyType2D.Dynamic);
        Begin();
        crate.velocity = new Vector2(0, -3);
        spring.SpringActivate();
        // Activation replaces the crate's velocity outright: (0,-3) becomes (0,8), not (0,5).
        Assert.Equal(new Vector2(0, 8), crate.velocity);
        Assert.Equal("sideways", Anim(spring, "graphics"));
        Assert.Contains("Spring_Activate", Sounds);
    }

    [Fact]
    public void SpringIgnoresKinematicPlatformsAndLaunchesNothingWhenEmpty()
    {
        var spring = Item<ItemSpring>("Spring", 0, 0, null, ("physics", Trigger), ("graphics", Skel));
        spring.transform.Find("physics").GetComponent<BoxCollider2D>().isTrigger = true;
        spring.ImpulseVector = new Vector2(0, 8);
        var lift = Body(Make("Lift"), RigidbodyType2D.Kinematic);
        // Only a kinematic lift's collider stands on the spring; its velocity stays zero, and the
        // sound still plays.
        Child(lift.transform, "box", Box);
        Begin();
        spring.SpringActivate();
        Assert.Equal(Vector2.zero, lift.velocity);
        Assert.Contains("Spring_Activate", Sounds);
    }

    ItemFire Fire(ItemFire.FireType type)
    {
        var fire = Item<ItemFire>("Fire", 0, 0, new[] { "ToSwitchOn", "ToSwitchOff" }, ("physics", Trigger), ("graphics", Skel));
        fire.transform.Find("physics").GetComponent<BoxCollider2D>().isTrigger = true;
        fire.CurrentType = type;
        // Flame-on and flame-off periods are both 1 s.
        fire.WithFireTime = fire.WithoutFireTime = 1;
        return fire;
    }

    static bool Burning(ItemFire f) => f.transform.Find("physics").gameObject.activeSelf;

    [Fact]
    public void FireBurnsBobOnceItsFlameIsUp()
    {
        Fire(ItemFire.FireType.Always);
        var bob = Bob(0, 0);
        Begin();
        // Bob standing in an always-on fire still plays "go" right after Begin and "burns" by 0.4
        // s.
        Assert.Equal("go", bob.bob_animation.AnimationName);
        Seconds(0.4f);
        Assert.Equal("burns", bob.bob_animation.AnimationName);
        Assert.Contains("Bob_Burning", Sounds);
    }

    [Fact]
    public void IntervalFireGoesOutAndComesBack()
    {
        var fire = Fire(ItemFire.FireType.Interval);
        Begin();
        // Times add up from Begin: burning at 1.5 s, out with "fade" at 2.5 s, burning again at
        // 3.5 s, with one ToSwitchOff and then one ToSwitchOn.
        Seconds(1.5f);
        Assert.True(Burning(fire));
        Seconds(1);
        Assert.False(Burning(fire));
        Assert.Equal("fade", Anim(fire, "graphics"));
        Seconds(1);
        Assert.True(Burning(fire));
        Assert.Equal(new[] { "ToSwitchOff", "ToSwitchOn" }, fired);
    }

    [Fact]
    public void SwitchedOffFireStaysOut()
    {
        var fire = Fire(ItemFire.FireType.Always);
        Begin();
        // SwitchFire puts an always-on fire out, and it stays out two seconds later with IsOn
        // false.
        fire.SwitchFire();
        Seconds(2);
        Assert.False(Burning(fire));
        Assert.Equal("fade", Anim(fire, "graphics"));
        Assert.False(fire.IsOn);
    }

    [Fact]
    public void DisappearingBoxVanishesAfterBobStepsOnItThenComesBack()
    {
        var box = Item<ItemDisapperingBox>("Box", 0, 0, null, ("physics", Trigger), ("graphics", new[] { typeof(SpriteRenderer), typeof(BlinkingEffect) }));
        // Timings: 0.2 s delay, 0.5 s to hide, 1 s hidden, 0.5 s to show, 0.2 s after showing.
        box.DelayBeforeHiding = 0.2f;
        box.TimeToHide = box.TimeToShow = 0.5f;
        box.TimeIsHidden = 1;
        box.DelayAfterShowing = 0.2f;
        var bob = Bob(5, 0);
        Begin();
        var solid = box.transform.Find("physics").GetComponent<BoxCollider2D>();
        bob.transform.position = Vector3.zero;
        // At 0.5 s the graphics are still visible, inside the delay plus hide time of 0.2 + 0.5 =
        // 0.7 s.
        Seconds(0.5f);
        Assert.True(box.transform.Find("graphics").gameObject.activeSelf);
        // By 1 s the box collider has become a trigger and the graphics are off.
        Seconds(0.5f);
        Assert.True(solid.isTrigger);
        Assert.False(box.transform.Find("graphics").gameObject.activeSelf);
        // With Bob gone, two more seconds cover the 1 s hidden and 0.5 s showing, and the box is
        // solid and visible again.
        bob.transform.position = new Vector3(5, 0);
        Seconds(2);
        Assert.False(solid.isTrigger);
        Assert.True(box.transform.Find("graphics").gameObject.activeSelf);
    }

    ItemCustomAnimation Custom()
    {
        var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // The data holds a "wave" animation with a "mark" event, which become the item's start
        // animation and trigger.
        data.SetAnimation("wave", 0.5f, ("mark", 0.2f));
        var custom = Item<ItemCustomAnimation>("Custom", 0, 0, null);
        custom.skeleton = Add<SkeletonAnimation>(Make("skeleton", custom.transform), ("skeletonDataAsset", data));
        custom.animationToStart = "wave";
        custom.animationTrigger = "mark";
        custom.soundName = "Wave";
        custom.onComplete = new UnityEvent();
        custom.onComplete.AddListener(() => fired.Add("complete"));
        custom.onAnimationMarkTrigger = new UnityEvent();
        custom.onAnimationMarkTrigger.AddListener(() => fired.Add("mark"));
        return custom;
    }

    [Fact]
    public void CustomAnimationPlaysWithItsMarkAndCompleteEvents()
    {
        var custom = Custom();
        Begin();
        custom.StartAnimation();
        Seconds(1);
        // Within a second of starting, the mark event fires before completion, and the "Wave"
        // sound plays.
        Assert.Equal(new[] { "mark", "complete" }, fired);
        Assert.Contains("Wave", Sounds);
    }

    [Fact]
    public void CustomAnimationKeepsToItsConditionsAndForbidding()
    {
        var custom = Custom();
        // A conditional start is allowed only from an animation in the list, here "idle", so
        // nothing plays from an empty skeleton.
        custom.conditional = true;
        custom.conditionAnimation.Add("idle");
        Begin();
        custom.StartAnimation();
        Assert.Null(custom.skeleton.AnimationName);
        // startIfPrevNone would allow starting from none, but a forbidden item still starts
        // nothing until it is unforbidden.
        custom.startIfPrevNone = true;
        custom.ForbidAnimation();
        custom.StartAnimation();
        Assert.Null(custom.skeleton.AnimationName);
        custom.UnForbidAnimation();
        custom.StartAnimation();
        Assert.Equal("wave", custom.skeleton.AnimationName);
        // With "other" playing and not in the condition list, starting tap_appears leaves "other"
        // in place.
        custom.skeleton.AnimationState.SetAnimation(0, "other", true);
        custom.animationToStart = "tap_appears";
        custom.StartAnimation();
        Assert.Equal("other", custom.skeleton.AnimationName);
        // Once "other" is allowed, starting tap_appears is expected to play the TapHint sound.
        custom.conditionAnimation.Add("other");
        custom.StartAnimation();
        Assert.Contains("TapHint", Sounds);
    }

    [Fact]
    public void HintFadesItsPartsInAndOut()
    {
        var hint = Item<ItemHint>("Hint", 0, 0, null, ("arrow", Sprite), ("hand", Sprite), ("mark", new[] { typeof(MeshRenderer) }));
        var shared = Make("Other", null, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial;
        // The hint's mark shares its material with another object at first.
        hint.transform.Find("mark").GetComponent<MeshRenderer>().sharedMaterial = shared;
        hint.onHintShow = new UnityEvent();
        hint.onHintShow.AddListener(() => fired.Add("show"));
        var arrow = hint.transform.Find("arrow").GetComponent<SpriteRenderer>();
        Begin();
        // After Begin the arrow is disabled and the mark's material has alpha 0 while the shared
        // one still has 1, so the mark no longer uses the shared material.
        Assert.False(arrow.enabled);
        Assert.Equal(1f, shared.color.a);
        Assert.Equal(0f, hint.transform.Find("mark").GetComponent<MeshRenderer>().sharedMaterial.color.a);
        hint.Show();
        // Part-way through the fade the arrow's alpha is between 0.3 and 0.99; 1.6 s after Show it
        // is full and onHintShow has fired once.
        Seconds(0.6f);
        Assert.InRange(arrow.color.a, 0.3f, 0.99f);
        Seconds(1);
        Assert.Equal(1f, arrow.color.a);
        Assert.True(arrow.enabled);
        Assert.Equal(new[] { "show" }, fired);
        // Forbidding showing, then hiding, keeps the arrow disabled even after a later Show.
        hint.ForbidShowing();
        hint.Hide();
        Seconds(1);
        Assert.False(arrow.enabled);
        hint.Show();
        Seconds(1.5f);
        Assert.False(arrow.enabled);
    }

    [Fact]
    public void ButterflyFliesAwayOnTap()
    {
        var fly = Item<ItemButterfly>("Butterfly", 0, 0, new[] { "Pressed" }, ("touch", Box), ("graphics", Skel));
        // Set fills the private _animation field with the skeleton on the graphics child.
        Set(fly, "_animation", fly.GetComponentInChildren<SkeletonAnimation>());
        Begin();
        Tap(0, 0);
        Assert.Equal(new[] { "Pressed" }, fired);
        // A tap fires Pressed and starts an animation whose name begins with "fly"; by 1.5 s the
        // butterfly's object is inactive.
        Assert.StartsWith("fly", Anim(fly, "graphics"));
        Seconds(1.5f);
        Assert.False(fly.gameObject.activeSelf);
    }
}
