/*
 * Drives a rolling character. Update spins the active Rigidbody2D at Speed * forceMode *
 * stopModificator * forceScale, so direction comes from forceMode and stopModificator halts the
 * roll while the character hides, turns or dies. LeanTouch input marks a finger on touch-down. A
 * horizontal swipe past the threshold then reverses the character, and releasing that finger over
 * the touch collider toggles stop. Multi-step actions chain Spine animations by adding a handler
 * to AnimationState.Complete and removing it inside the handler, and isBlocked rejects new actions
 * until the chain ends. configurateItem must run first, because it looks up the animation,
 * rigidbody and touch collider that most members use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lean.Touch;
using Spine.Unity;
using UnityEngine;

[SelectionBase]
public class BobController : BaseItem, IFixEditor
{
    #region Singleton

    /// <summary>
    /// Sign of the spin in Update: 1 when isFlipped, -1 otherwise, recomputed wherever isFlipped
    /// changes.
    /// </summary>
    public int forceMode;

    private static BobController _instance;

    /// <summary>
    /// Lazily searches the scene only when no instance is cached; OnAwakeItem normally fills the
    /// cache first.
    /// </summary>
    public static BobController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BobController>();
            }

            return _instance;
        }
    }

    #endregion

    public BobAbilitiesController abilityController;

    #region UnityDelegats

    /// <summary>
    /// Each name must match a child object under physics_states, because changePhysicsState and
    /// GetRigidbody2DPhysicsState find the child by ToString.
    /// </summary>
    public enum PhysicsStates
    {
        main,
        idle
    };

    #endregion

    #region Event Delegats

    /// <summary>
    /// Codes passed to SendEventType when the hide or show chain of Stop finishes.
    /// </summary>
    public const int EVENT_IS_STOPPED = 0;
    public const int EVENT_IS_UNSTOPPED = 1;

    /// <summary>
    /// Filled by InitConfigAnimation and indexed by changeAnimState, so a state with no entry
    /// throws there; none has no entry and is used only as a no-finish-animation marker.
    /// </summary>
    public Dictionary<AnimStates, bool> AnimStatesLoop; // animation name and is it loop
    private PhysicsStates physicState = PhysicsStates.main;

    #endregion

    [HideInInspector()]
    public SkeletonAnimation bob_animation;

    [HideInInspector()]
    public Rigidbody2D rigid_circle;

    [HideInInspector()]
    public Transform physics_states_container;

    [HideInInspector()]
    public Collider2D touchCollider;

    [HideInInspector()]
    public bool isBobOnExit;

    [HideInInspector()]
    public bool IgnoreTrigger;

    public float Speed = 100;
    public bool isStopped;
    public bool isFlipped;

    [HideInInspector()]
    public bool isDisableBob; // means the bob death, power or anime

    [HideInInspector()]
    public bool isBlocked;

    [HideInInspector()]
    public bool isFailed; // means the bob is failed

    [HideInInspector()]
    public bool isDead; // means the bob is dead after complete animation

    [HideInInspector()]
    public bool BlockUpdate;

    [HideInInspector()]
    public bool isTouchDownIteractionLock;

    private AnimStates animStates = AnimStates.go;

    #region AnimStates

    /// <summary>
    /// Names are passed to Spine by ToString, both to SetAnimation and to FindAnimation, so each
    /// must equal an animation name in the skeleton data.
    /// </summary>
    public enum AnimStates
    {
        in_sink_statics,
        go,
        hiding,
        showing,
        runs,
        turn_in_sink,
        turn,
        rightabout_in_sink,
        rightabout,
        jump,
        jump_in_sink,
        falls,
        burns,
        bob_rabbit,
        bob_rabbit_finish,
        bob_mole,
        bob_mole_finish,
        bob_falls_from_hedgehog,
        bob_frog,
        bob_frog_finish,
        water,
        shoot_in_sink,
        shoots,
        dash,
        in_sink_dash,
        Bob_rejoices_when_the_chest_opening,
        bob_spring_in_the_level,
        bob_without_sink_spring_in_the_level,
        change_of_shell,
        change_of_shell2,
        bob_bitten,
        none
    };

    #endregion

    /// <summary>
    /// Extra multiplier on the spin in Update; 1 leaves Speed unchanged.
    /// </summary>
    public float forceScale = 1;
    /// <summary>
    /// Kept at 0 or 1 in the shown code; 0 zeroes the spin in Update while hidden, turning or with
    /// physics off.
    /// </summary>
    [HideInInspector()]
    public int stopModificator = 1;

    #region Physics

    /// <summary>
    /// Overwritten in BobDieHandler with the death animation length plus one second.
    /// </summary>
    [Space(20)]
    public float delayBeforeGameOver = 4;

    /// <summary>
    /// Velocities saved when pausing and written back on resume.
    /// </summary>
    private float oldAngularVelocity;
    private Vector2 oldVelocty = Vector2.zero;

    #endregion

    #region Skin

    /// <summary>
    /// Names are parsed from strings in ChangeBobSkin and passed as ability names in
    /// InitSpecialSkin, so they must match both.
    /// </summary>
    public enum Skin
    {
        standard,
        jump,
        cannon,
        dash
    };

    #endregion

    #region InputEvents

    public event EventHandler<LeanFingerEventArgs> OnFingerDownEvent;

    public event EventHandler<LeanFingerEventArgs> OnFingerSwipeEvent;

    public event EventHandler<LeanFingerEventArgs> OnFingerTapDownEvent;

    #endregion

    #region BobStatesEvents

    public event EventHandler<EventArgs> OnBobIsDead;

    public event EventHandler<EventArgs> OnBobStop;

    #endregion

    public Action<AnimStates> OnAnimationStateChanged;

    public Action OnPreConfigate;

    public Action OnConfigured;

    [HideInInspector()]
    public Skin skin;

    [HideInInspector()]
    public BobSuits suit;

    public bool StartFromSpawnPortal;

    public Action OnCliked;

    private Vector3 initPos;

    /// <summary>
    /// Claims the singleton slot so instance does not need a scene search.
    /// </summary>
    public override void OnAwakeItem()
    {
        _instance = this;
    }

    /// <summary>
    /// Snapshots skin and suit at the moment the checkpoint is reached, so RestoreGraphics can
    /// return to them.
    /// </summary>
    internal void SetCheckpoint(ItemCheckpoint itemCheckpoint)
    {
        lastCheckPoint = itemCheckpoint;

        Store();
    }

    internal void Store()
    {
        skin_s = skin;
        suit_s = BobSuitsManager.Instance.GetCurrentSuit();
    }

    /// <summary>
    /// Reapplies the stored suit before reconfiguring, because configurateItem reads the current
    /// suit from BobSuitsManager.
    /// </summary>
    internal void RestoreGraphics()
    {
        BobSuitsManager.Instance.SetCurrentSuit(suit_s);
        skin = skin_s;
        configurateItem();
    }

    /// <summary>
    /// Clears Spine tracks and pose, re-enables colliders from the map saved by
    /// TurnAllColliders(false) and turns physics back on. isStopped is set to true so the following
    /// configurateItem starts in the sink pose with stopModificator 0.
    /// </summary>
    internal void Restore()
    {
        bob_animation.ClearState();
        bob_animation.AnimationState.ClearTracks();
        bob_animation.AnimationState.SetEmptyAnimations(0);
        bob_animation.skeleton.SetToSetupPose();

        TurnAllColliders(true);
        TurnPhysics(true);

        isBlocked = false;
        isDead = false;
        isFailed = false;
        isDisableBob = false;
        isStopped = true;
        StartFromSpawnPortal = false;
        configurateItem();
    }

    private ItemCheckpoint lastCheckPoint;
    private BobSuit suit_s;
    private BobController.Skin skin_s;

    /// <summary>
    /// A checkpoint, once set, takes priority over the first recorded position.
    /// </summary>
    public Vector3 GetInitPos()
    {
        if (lastCheckPoint != null)
        {
            return lastCheckPoint.GetBestPosition();
        }
        return initPos;
    }

    /// <summary>
    /// Only the first call records a position; inited stays true afterwards, so later
    /// configurations leave initPos unchanged.
    /// </summary>
    internal void SetInitPos(Vector3 position)
    {
        if (!inited)
        {
            initPos = position;
        }
        inited = true;
    }

    /// <summary>
    /// Order matters: AnimStatesLoop must exist before changeAnimState, and the components must be
    /// found before they are used. forceMode is set to -1 before the base call and recomputed from
    /// isFlipped after it.
    /// </summary>
    public override void configurateItem()
    {
        if (OnPreConfigate != null)
            OnPreConfigate();

        abilityController = GetComponent<BobAbilitiesController>();
        abilityController.Configurate();

        abilityController.controller = this;

        InitConfigAnimation();

        bob_animation =
            transform.Find("graphics").GetComponentInChildren<SkeletonAnimation>();
        rigid_circle =
            transform.Find("physics_states").Find("main").GetComponent<Rigidbody2D>();
        // Starts configuration with no leftover linear motion on the main body.
        rigid_circle.velocity = new Vector2(0, 0);
        forceMode = -1;
        touchCollider = transform.Find("touch").GetComponent<BoxCollider2D>();
        physics_states_container = transform.Find("physics_states");

        base.configurateItem();

        forceMode = (isFlipped) ? 1 : -1;
        bob_animation.skeleton.FlipX = isFlipped;

        // A stopped start zeroes stopModificator so Update produces no spin; the moving branch
        // leaves stopModificator as it was.
        if (isStopped)
        {
            changeAnimState(AnimStates.in_sink_statics);
            stopModificator = 0;
        }
        else
        {
            changeAnimState(AnimStates.go);
        }

        suit = BobSuitsManager.Instance.GetCurrentSuit().suitName;

        InitSpecialSkin();

        SetSuit(suit);

        if (OnConfigured != null)
            OnConfigured();

        // With a portal the portal places the character and no initial position is recorded; if no
        // portal exists, nothing happens.
        if (StartFromSpawnPortal)
        {
            if (FindObjectOfType<ItemSpawnPortal>() != null)
                FindObjectOfType<ItemSpawnPortal>().SpawnBob(transform);
        }
        else
        {
            SetInitPos(transform.position);
        }
    }

    private bool inited = false;

    /// <summary>
    /// True means the Spine animation loops. One-shot states play once and fire Complete, which
    /// drives the handler chains of Stop, Reverse and the death methods.
    /// </summary>
    private void InitConfigAnimation()
    {
        AnimStatesLoop = new Dictionary<AnimStates, bool>()
        {
            {AnimStates.go, true },
            {AnimStates.runs, true},
            {AnimStates.in_sink_statics, true},
            {AnimStates.hiding, false},
            {AnimStates.showing, false},
            {AnimStates.turn, false },
            {AnimStates.turn_in_sink, false },
            {AnimStates.rightabout_in_sink, false },
            {AnimStates.rightabout, false },
            {AnimStates.jump, false},
            {AnimStates.jump_in_sink, false },
            {AnimStates.falls, false },
            {AnimStates.burns, false },
            {AnimStates.water, false },
            {AnimStates.bob_rabbit, false },
            {AnimStates.bob_mole, false },
            {AnimStates.bob_rabbit_finish, true },
            {AnimStates.bob_mole_finish, true },
            {AnimStates.bob_falls_from_hedgehog, false },
            {AnimStates.bob_frog, false },
            {AnimStates.bob_frog_finish, false },
            {AnimStates.shoot_in_sink, false },
            {AnimStates.shoots, false },
            {AnimStates.dash, false },
            {AnimStates.in_sink_dash,  false },
            {AnimStates.Bob_rejoices_when_the_chest_opening, false },
            {AnimStates.bob_spring_in_the_level, false },
            {AnimStates.bob_without_sink_spring_in_the_level, false },
            {AnimStates.change_of_shell, false },
            {AnimStates.change_of_shell2, false },
            {AnimStates.bob_bitten, true },
        };
    }

    /// <summary>
    /// Uses the current skin name as the ability name.
    /// </summary>
    private void InitSpecialSkin()
    {
        abilityController.ChangeAbility(skin.ToString(), false, true);
    }

    /// <summary>
    /// Example: Speed 100, flipped (forceMode 1), stopModificator 1, forceScale 1 gives an angular
    /// velocity of 100; unflipped gives -100. While paused the write is skipped, so the zero set by
    /// OnPause holds.
    /// </summary>
    private void Update()
    {
        if (!BlockUpdate)
        {
            UpdateMultiFingers();

            if (!IsLevelOnPause)
                rigid_circle.angularVelocity = Speed * forceMode * stopModificator * forceScale;
        }
    }

    public void SetSuit(BobSuits suit)
    {
        GetComponent<BobSuitsController>().UpdateSuit(suit, true);
    }

    /// <summary>
    /// OnFingerSet is routed to OnFingerSwipe, so swipe checks run on every frame a finger is held.
    /// </summary>
    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();

        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerUp += OnFingerUp;
        LeanTouch.OnFingerSet += OnFingerSwipe;
    }

    /// <summary>
    /// Mirrors AddLevelItemEvents so the static LeanTouch events stop calling this object.
    /// </summary>
    protected override void RemoveLevelItemEvents()
    {
        base.RemoveLevelItemEvents();

        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerUp -= OnFingerUp;
        LeanTouch.OnFingerSet -= OnFingerSwipe;
    }

    #region moving

    /// <summary>
    /// Pausing makes the body kinematic, saves its velocities and zeroes them; resuming restores
    /// them. The animation time scale is 0 while paused and 1 otherwise.
    /// </summary>
    protected override void OnPause(bool IsPause)
    {
        rigid_circle.isKinematic = IsPause;

        if (IsPause)
        {
            oldAngularVelocity = rigid_circle.angularVelocity;
            oldVelocty = rigid_circle.velocity;

            rigid_circle.angularVelocity = 0;
            rigid_circle.velocity = Vector2.zero;
        }
        else
        {
            rigid_circle.angularVelocity = oldAngularVelocity;
            rigid_circle.velocity = oldVelocty;
        }

        bob_animation.timeScale = (IsPause) ? 0 : 1;
    }

    #endregion

    #region leveling

    /// <summary>
    /// Completing the level freezes the character the same way a pause does.
    /// </summary>
    protected override void OnComplete()
    {
        OnPause(true);
    }

    protected override void OnFail()
    {
    }

    /// <summary>
    /// The isFailed guard lets only the first call start the reload, whatever the delay.
    /// </summary>
    public void LevelFailed(float delay)
    {
        if (isFailed)
            return;

        isFailed = true;

        StartCoroutine(ReloadLevelRequest(delay));
    }

    private IEnumerator ReloadLevelRequest(float delay)
    {
        yield return new WaitForSeconds(delay);

        Level.Instance.FailLevel();
    }

    #endregion

    #region bobstates

    /// <summary>
    /// Deactivates every physics child and makes it kinematic, then activates the target and points
    /// rigid_circle at its body. Every child needs a Rigidbody2D, and the touch box is resized even
    /// when no child matches.
    /// </summary>
    private void changePhysicsState(PhysicsStates newState)
    {
        Transform newStateTransform =
            physics_states_container.Find(newState.ToString());
        if (newStateTransform != null)
        {
            for (int i = 0; i < physics_states_container.childCount; i++)
            {
                physics_states_container.GetChild(i).gameObject
                    .GetComponent<Rigidbody2D>().isKinematic = true;
                physics_states_container.GetChild(i).gameObject.SetActive(false);
            }

            newStateTransform.gameObject.SetActive(true);
            newStateTransform.gameObject.GetComponent<Rigidbody2D>().isKinematic =
                false;
            rigid_circle =
                newStateTransform.gameObject.GetComponent<Rigidbody2D>();
        }
        else
        {
            Debug.LogError("enum PhysicsStates does not match gameobject in prefab");
        }

        changeTouchState(newState.ToString());
    }

    #endregion bobstates

    #region bob's actions

    /// <summary>
    /// Toggles between hidden and moving. Ignored while paused or blocked; the block is released by
    /// the Complete handler that is attached here.
    /// </summary>
    public void Stop()
    {
        if (IsLevelOnPause)
            return;

        if (isBlocked)
            return;

        changeIsBlocked(true);

        // Moving to hidden: the spin stops at once and Stopped runs when the hiding animation
        // completes.
        if (!isStopped)
        {
            stopModificator = 0;
            forceMode = (isFlipped) ? 1 : -1;
            changeAnimState(AnimStates.hiding);
            bob_animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(Stopped);
            isStopped = true;
            Vector2 velocity = GetRigidbody2DPhysicsState(PhysicsStates.main).velocity;
            PlaySound("Bob_HideShell");
        }
        else
        {
            isStopped = false;
            changeAnimState(AnimStates.showing);
            bob_animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(AfterUnstop);
            PlaySound("Bob_OutShell");
        }
    }

    /// <summary>
    /// Removing a new delegate of the same method on the same object works, because delegate
    /// equality compares target and method.
    /// </summary>
    private void Stopped(Spine.TrackEntry trackEntry)
    {
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(Stopped);

        changeIsBlocked(false);

        SendEventType(EVENT_IS_STOPPED, "Stopped");
        this.changeAnimState(AnimStates.in_sink_statics);
    }

    /// <summary>
    /// Go already sets stopModificator to 1; the event is sent after motion resumes.
    /// </summary>
    private void AfterUnstop(Spine.TrackEntry trackEntry)
    {
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(AfterUnstop);

        changeIsBlocked(false);

        Go();
        stopModificator = 1;
        SendEventType(EVENT_IS_UNSTOPPED, "Unstopped");
    }

    /// <summary>
    /// Clears the block and restarts rolling unconditionally; called at the end of the show and
    /// turn chains.
    /// </summary>
    public void Go()
    {
        changeIsBlocked(false);
        stopModificator = 1;
        this.changeAnimState(AnimStates.go);
        this.isStopped = false;
    }

    /// <summary>
    /// Swipe-driven turn, rejected while paused, near a door, blocked or disabled.
    /// </summary>
    public void Reverse()
    {
        if (IsLevelOnPause || isNearDoor || isBlocked || isDisableBob)
            return;

        changeIsBlocked(true);

        this.isFlipped = !this.isFlipped;
        forceMode = (isFlipped) ? 1 : -1;
        toReverce();
    }

    /// <summary>
    /// Turns to a given side and checks only isDisableBob and whether the direction already
    /// matches, not pause or block.
    /// </summary>
    public void ReverseTo(bool IsLeft)
    {
        if (isDisableBob)
            return;

        if (isFlipped == IsLeft)
            return;

        changeIsBlocked(true);
        isFlipped = IsLeft;
        forceMode = (isFlipped) ? 1 : -1;

        toReverce();
    }

    /// <summary>
    /// Stops the spin and mirrors the touch collider on x, then plays the turn in three steps: turn
    /// (or turn_in_sink), then rightabout with the skeleton flipped, then go or in_sink_statics.
    /// </summary>
    private void toReverce()
    {
        stopModificator = 0;
        Vector3 newScale = touchCollider.transform.localScale;
        newScale.x *= -1;
        touchCollider.transform.localScale = newScale;

        if (!isStopped)
            changeAnimState(AnimStates.turn);
        else
            changeAnimState(AnimStates.turn_in_sink);
        PlaySound("Bob_TurnAround");

        bob_animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(toReverceInComplete);
        SendExternalEvents();
    }

    /// <summary>
    /// The events component is optional; without it no swipe events are sent.
    /// </summary>
    private void SendExternalEvents()
    {
        var eventComponent = GetComponent<BobEventsComponent>();
        if (eventComponent)
        {
            if (isFlipped)
                eventComponent.DoSwipeToLeft();
            else
                eventComponent.DoSwipeToRight();
        }
    }

    /// <summary>
    /// The skeleton is flipped at the midpoint of the turn, between the two animation halves.
    /// </summary>
    private void toReverceInComplete(Spine.TrackEntry trackEntrty)
    {
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(toReverceInComplete);

        if (!isStopped)
            changeAnimState(AnimStates.rightabout);
        else
            changeAnimState(AnimStates.rightabout_in_sink);
        bob_animation.skeleton.FlipX = (!bob_animation.skeleton.FlipX);

        bob_animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(toReveceOutComplete);
    }

    /// <summary>
    /// A moving character resumes through Go, which restores stopModificator to 1; a hidden one
    /// stays at 0 and only gets its idle pose.
    /// </summary>
    private void toReveceOutComplete(Spine.TrackEntry trackEntrty)
    {
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(toReveceOutComplete);

        if (!isStopped)
            Go();
        else
            changeAnimState(AnimStates.in_sink_statics);

        changeIsBlocked(false);
    }

    /// <summary>
    /// Plays on the last existing track, or track 0 when there are none; for example, one track
    /// gives index 0. Bones are reset and Update(0) is called so the new pose shows on the same
    /// frame.
    /// </summary>
    public void changeAnimState(AnimStates newState)
    {
        if (bob_animation == null)
            return;

        int trackNum = bob_animation.state.Tracks.Count - 1;
        if (trackNum < 0)
        {
            trackNum = 0;
        }
        bob_animation.state.SetAnimation(trackNum,
            newState.ToString(),
            AnimStatesLoop[newState]);
        bob_animation.Skeleton.SetBonesToSetupPose();
        bob_animation.Update(0);

        if (OnAnimationStateChanged != null)
            OnAnimationStateChanged(newState);
    }

    private void changeIsBlocked(bool isBlockedIn)
    {
        isBlocked = isBlockedIn;
    }

    /// <summary>
    /// Resizes the touch box for the given state name; other names leave it unchanged. The cast
    /// assumes the BoxCollider2D found in configurateItem.
    /// </summary>
    private void changeTouchState(string stateName_in)
    {
        switch (stateName_in)
        {
            case "main":
                {
                    (touchCollider as BoxCollider2D).size = new Vector3(1.32f, 1.03f, 1f);
                    (touchCollider as BoxCollider2D).offset = Vector3.zero;
                }
                break;
            case "idle":
                {
                    (touchCollider as BoxCollider2D).size = new Vector3(0.92f, 0.92f, 1f);
                    (touchCollider as BoxCollider2D).offset = new Vector2(-0.13f, 0f);
                }
                break;
        }
    }

    /// <summary>
    /// Sets the Spine skin and the matching Skin value, then reapplies the suit. An exception from
    /// SetSkin or Enum.Parse is caught and printed, and the steps before the failing one stay
    /// applied.
    /// </summary>
    public void ChangeBobSkin(string skinName)
    {
        Debug.Log("SetSkin");
        try
        {
            bob_animation.Skeleton.SetSkin(skinName);
            bob_animation.Skeleton.SetSlotsToSetupPose();
            bob_animation.AnimationState.Apply(bob_animation.Skeleton);
            skin = (Skin)(Enum.Parse(typeof(Skin), skinName));

            SetSuit(suit);
        }
        catch (Exception e)
        {
            MonoBehaviour.print(e.Message);
        }
    }

    /// <summary>
    /// Finds the physics child by state name; its GetComponent call throws if no such child exists.
    /// </summary>
    private Rigidbody2D GetRigidbody2DPhysicsState(PhysicsStates state)
    {
        return physics_states_container.Find(state.ToString()).
            GetComponent<Rigidbody2D>();
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    /// <summary>
    /// Besides hiding the touch collider, isDisableBob makes the touch handlers, Reverse and
    /// ReverseTo return early.
    /// </summary>
    public void DisableTouch()
    {
        isDisableBob = true;
        touchCollider.gameObject.SetActive(false);
    }

    public void EnableTouch()
    {
        isDisableBob = false;
        touchCollider.gameObject.SetActive(true);
    }

    public void HideGraphics()
    {
        bob_animation.gameObject.SetActive(false);
    }

    public void ShowGraphics()
    {
        bob_animation.gameObject.SetActive(true);
    }

    #endregion

    #region deadScripts

    /// <summary>
    /// Each death method returns once the level is failing; BobDieHandler also returns once isDead
    /// is set.
    /// </summary>
    internal void GrabByRabbit()
    {
        if (isFailed)
            return;

        BobDieHandler(AnimStates.bob_rabbit, AnimStates.bob_rabbit_finish);
        PlaySound("Lizard_CatchingBob");
    }

    internal void GrabByMole()
    {
        if (isFailed)
            return;

        BobDieHandler(AnimStates.bob_mole, AnimStates.bob_mole_finish);
        PlaySound("Crab_CatchBob");
    }

    public void FallBob()
    {
        if (isFailed)
            return;

        BobDieHandler(AnimStates.falls, AnimStates.none);
        PlaySound("Bob_Falling");
    }

    public void FireBob()
    {
        if (isFailed)
            return;

        PlaySound("Bob_Burning");

        StartCoroutine(JumpFromFire());
    }

    /// <summary>
    /// Plays the burn animation at triple speed for about 0.1 seconds, since t grows by deltaTime /
    /// 0.1; at 60 fps that is about six frames. It then settles at 1.5 times normal speed.
    /// </summary>
    private IEnumerator JumpFromFire()
    {
        BobDieHandler(AnimStates.burns, AnimStates.none);

        bob_animation.timeScale = 3;

        for (float time = 0.1f, t = 0; t <= 1; t += Time.deltaTime / time)
        {
            yield return null;
        }

        bob_animation.timeScale = 1.5f;
    }

    public void CrawlerHitsBob(Vector2 crawlerPos)
    {
        if (isFailed)
            return;

        StartCoroutine(JumpFromCrawler());
    }

    /// <summary>
    /// Same fast-then-1.5 timing as JumpFromFire, with the hedgehog fall animation.
    /// </summary>
    private IEnumerator JumpFromCrawler()
    {
        BobDieHandler(AnimStates.bob_falls_from_hedgehog, AnimStates.none);

        bob_animation.timeScale = 3;

        for (float time = 0.1f, t = 0; t <= 1; t += Time.deltaTime / time)
        {
            yield return null;
        }

        bob_animation.timeScale = 1.5f;
    }

    /// <summary>
    /// Unflips first so the frog animation plays facing the default side; OnFrogFinish then places
    /// the final pose.
    /// </summary>
    public void GrabByFrog()
    {
        if (isFailed)
            return;

        if (bob_animation.Skeleton.FlipX)
        {
            bob_animation.Skeleton.FlipX = false;
            isFlipped = false;
        }

        BobDieHandler(AnimStates.bob_frog, AnimStates.none);
        bob_animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(OnFrogFinish);
        PlaySound("Flower_Eat");
    }

    public void BittenByWasp()
    {
        if (isFailed)
            return;

        BobDieHandler(AnimStates.bob_bitten, AnimStates.none);
    }

    /// <summary>
    /// Moves the character down by 0.25 units, puts it at z 0, and freezes the finish animation
    /// with time scale 0.
    /// </summary>
    private void OnFrogFinish(Spine.TrackEntry trackEntry)
    {
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(OnFrogFinish);

        Vector3 pos = transform.position;
        pos -= Vector3.up * 0.25f;
        pos.z = 0;
        transform.position = pos;

        changeAnimState(AnimStates.bob_frog_finish);

        bob_animation.timeScale = 0;
    }

    /// <summary>
    /// Removes any pending turn or stop handlers so an interrupted action cannot resume, and queues
    /// the finish animation when one is given. Example: a 2.5 s death animation gives a 3.5 s delay
    /// before LevelFailed. It then halts motion, platforms and physics and sends the dead events.
    /// </summary>
    private void BobDieHandler(AnimStates anim, AnimStates finishAnim)
    {
        Debug.Log(anim);

        if (isDead)
            return;

        changeIsBlocked(true);

        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(toReverceInComplete);
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(Stopped);
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(AfterUnstop);
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(toReveceOutComplete);

        if (finishAnim != AnimStates.none)
        {
            storedFinishAnim = finishAnim;
            bob_animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(FinishAnim);
        }

        changeAnimState(anim);
        // Removing before adding keeps at most one subscription across repeated deaths.
        bob_animation.state.Event -= OnAnimationEvent;
        bob_animation.state.Event += OnAnimationEvent;
        bob_animation.Skeleton.FlipX = isFlipped;

        delayBeforeGameOver = 1f + bob_animation.Skeleton.data.FindAnimation(anim.ToString()).Duration;

        StartCoroutine(DelayForLevelFail(delayBeforeGameOver, anim));

        StopMoving();
        StopAllMovablePlatform();
        TurnPhysics(false);
        SendBobIsDeadEvent();
    }

    private AnimStates storedFinishAnim;

    /// <summary>
    /// Plays the finish animation stored by BobDieHandler once the death animation completes.
    /// </summary>
    void FinishAnim(Spine.TrackEntry trackEntry)
    {
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(FinishAnim);

        changeAnimState(storedFinishAnim);
    }

    /// <summary>
    /// A fall that ends below y 1.5 shortens the wait to 1.3 seconds. The time is counted from
    /// frame deltaTime rather than WaitForSeconds.
    /// </summary>
    private IEnumerator DelayForLevelFail(float time, AnimStates anim)
    {
        if (anim == AnimStates.falls)
        {
            if (transform.position.y < 1.5f)
                time = 1.3f;
        }

        for (float t = 0; t < time; t += Time.deltaTime)
            yield return null;

        LevelFailed(0f);
    }

    /// <summary>
    /// Halts every movable platform in the scene, not only those touching the character.
    /// </summary>
    private void StopAllMovablePlatform()
    {
        ItemMovablePlatform[] plats = GameObject.FindObjectsOfType<ItemMovablePlatform>();

        foreach (var item in plats)
        {
            item.Stop();
        }
    }

    /// <summary>
    /// A change_head event from the death animation resets the facing and notifies listeners with
    /// none.
    /// </summary>
    private void OnAnimationEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        Debug.Log(e.Data.name);

        if (e.Data.name == "change_head")
        {
            isFlipped = false;
            bob_animation.Skeleton.FlipX = isFlipped;

            if (OnAnimationStateChanged != null)
                OnAnimationStateChanged(AnimStates.none);
        }
    }

    /// <summary>
    /// Freezes only the current physics body and notifies OnBobStop listeners.
    /// </summary>
    public void StopMoving()
    {
        rigid_circle.isKinematic = true;

        rigid_circle.angularVelocity = 0;

        rigid_circle.velocity = Vector2.zero;

        if (OnBobStop != null)
            OnBobStop(this, new EventArgs());
    }

    public void ContinueMoving()
    {
        rigid_circle.isKinematic = false;
    }

    /// <summary>
    /// isDead is set before listeners run, so any later BobDieHandler call returns early.
    /// </summary>
    public void SendBobIsDeadEvent()
    {
        isDead = true;

        if (Level.Instance.onBobStartsDie != null)
            Level.Instance.onBobStartsDie();
        if (OnBobIsDead != null)
            OnBobIsDead(this, new EventArgs());
    }

    #endregion

    #region touch

    /// <summary>
    /// Finger that may still become a swipe or a tap; cleared when it is used or when a second
    /// finger touches.
    /// </summary>
    private Lean.Touch.LeanFinger swipingFinger = null;

    private bool isNearDoor;

    /// <summary>
    /// More than one finger down cancels the pending swipe, so multi-touch does not reverse or stop
    /// the character.
    /// </summary>
    private void UpdateMultiFingers()
    {
        var fingers = LeanTouch.GetFingers(true);
        if (GetFingersCount(fingers) > 1)

            swipingFinger = null;
    }

    /// <summary>
    /// Counts the fingers that are still down.
    /// </summary>
    private int GetFingersCount(List<LeanFinger> fingers)
    {
        int result = 0;
        for (int i = fingers.Count - 1; i >= 0; i--)
        {
            if (!fingers[i].Up)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Listeners are told about every touch while not paused, even when the character is disabled.
    /// The lock swallows exactly one touch-down.
    /// </summary>
    private void OnFingerDown(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause)
            return;

        OnOnFingerDownListener(finger);

        if (isDisableBob)
            return;

        if (isTouchDownIteractionLock)
        {
            isTouchDownIteractionLock = false;
            return;
        }

        swipingFinger = finger;
    }

    /// <summary>
    /// Either direction past the threshold calls Reverse, which toggles the facing. Example:
    /// threshold 50 and delta.x -60 turns once, and the finger is then cleared so it cannot trigger
    /// again.
    /// </summary>
    public void OnFingerSwipe(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause)
            return;

        if (LeanTouch.LevelItemUse)
            return;

        if (isDisableBob)
            return;

        if (finger == swipingFinger)
        {
            float swipeTreshold = LeanTouch.Instance.SwipeThreshold;
            float tapTreshold = LeanTouch.Instance.TapThreshold;
            Vector2 delta = finger.GetSnapshotScreenDelta(tapTreshold);

            if (delta.x < -Mathf.Abs(swipeTreshold))
            {
                Reverse();
                swipingFinger = null;
            }

            if (delta.x > Mathf.Abs(swipeTreshold))
            {
                Reverse();
                swipingFinger = null;
            }
        }
    }

    /// <summary>
    /// A finger that was never used up as a swipe counts as a tap. If it is not over GUI and
    /// overlaps the touch collider, it fires OnCliked and toggles stop.
    /// </summary>
    private void OnFingerUp(Lean.Touch.LeanFinger finger)
    {
        if (isDisableBob)
            return;

        if (finger == swipingFinger)
        {
            swipingFinger = null;

            if (!finger.IsOverGui && GetOverlap(finger, touchCollider, LayerMask))
            {
                if (OnCliked != null)
                    OnCliked();

                Stop();
                return;
            }
        }
    }

    /// <summary>
    /// Copying to a local keeps the null check and the call on the same delegate.
    /// </summary>
    protected void OnOnFingerDownListener(LeanFinger e)
    {
        var handler = OnFingerDownEvent;
        if (handler != null)
            handler(this, new LeanFingerEventArgs() { leanFinger = e });
    }

    private class LeanFingerArgs : EventArgs
    {
        public LeanFingerArgs()
        {
        }
    }

    #endregion touch

    #region BobControll

    /// <summary>
    /// A target to the right sets isFlipped; an equal x counts as left. forceMode and the touch
    /// collider are not updated here.
    /// </summary>
    public void OrientBobTo(Vector2 pos)
    {
        if (pos.x > transform.position.x)
        {
            this.isFlipped = true;
        }
        else
        {
            this.isFlipped = false;
        }

        bob_animation.skeleton.FlipX = this.isFlipped;
    }

    #endregion BobControll

    #region CHECKPOINTS

    private Vector3 cpPosition;

    private bool cpIsflipped;

    /// <summary>
    /// Records position and facing into fields separate from lastCheckPoint.
    /// </summary>
    public void CheckpointSave()
    {
        Debug.Log(this.name + " checkpoint save");
        cpPosition = transform.position;
        cpIsflipped = isFlipped;
    }

    #endregion

    #region CHEST JOY

    /// <summary>
    /// If Stop is not rejected, its own Complete handler is also attached and runs when the joy
    /// animation completes, alongside EndOfJoy.
    /// </summary>
    public void ChestJoy()
    {
        Stop();
        changeAnimState(AnimStates.Bob_rejoices_when_the_chest_opening);
        bob_animation.state.Complete += new Spine.AnimationState.TrackEntryDelegate(EndOfJoy);
    }

    /// <summary>
    /// Finishes through AfterUnstop, which resumes rolling and sends the unstopped event.
    /// </summary>
    private void EndOfJoy(Spine.TrackEntry trackEntry)
    {
        bob_animation.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(EndOfJoy);
        AfterUnstop(trackEntry);
    }

    #endregion CHEST JOY

    #region fix editor

    /// <summary>
    /// Skipped while an action is blocked, so an animation chain in progress is not disturbed.
    /// </summary>
    public void EditorFix()
    {
        if (isBlocked)
        {
            return;
        }

        UpdateSkin(skin.ToString());
        SetSuit(suit);
    }

    /// <summary>
    /// Sets both the initial and live skin and flip so they persist, queues the idle loop when
    /// state exists, and forces an update so the pose shows without play mode.
    /// </summary>
    void UpdateSkin(string skinName)
    {
        SkeletonAnimation skelet = transform.
           Find("graphics/SpineAnimation").GetComponent<SkeletonAnimation>();

        skelet.initialSkinName = skinName;
        if (skelet.AnimationState != null)
        {
            skelet.AnimationState.AddAnimation(0, isStopped ? "in_sink_statics" : "go", true, 0);
        }
        skelet.Skeleton.SetSkin(skinName);

        skelet.initialFlipX = isFlipped;
        skelet.Skeleton.FlipX = isFlipped;

        //Update
        skelet.Update(0);
        skelet.Skeleton.Update(0);
        skelet.Skeleton.UpdateWorldTransform();
        skelet.LateUpdate();

        //PoseBones
        skelet.Skeleton.SetSlotsToSetupPose();

        if (skelet.AnimationState != null)
        {
            skelet.AnimationState.Apply(skelet.Skeleton);
        }
    }

    #endregion fix editor

    /// <summary>
    /// Enabled flags saved by TurnAllColliders(false) for restoring later.
    /// </summary>
    Dictionary<Collider2D, bool> states;

    /// <summary>
    /// Re-enabling looks up each collider in the map filled by the last call with false, so that
    /// call must come first and no new collider may appear in between.
    /// </summary>
    public void TurnAllColliders(bool turn)
    {
        Collider2D[] colls = GetComponentsInChildren<Collider2D>();

        if (turn)
        {
            foreach (Collider2D item in colls)
            {
                item.enabled = states[item];
            }
        }
        else
        {
            states = new Dictionary<Collider2D, bool>();

            foreach (Collider2D item in colls)
            {
                states.Add(item, item.enabled);
                item.enabled = false;
            }
        }
    }

    /// <summary>
    /// Applies to both the current physics body and the root Rigidbody2D; stopModificator follows
    /// so Update produces no spin while physics is off.
    /// </summary>
    internal void TurnPhysics(bool turn)
    {
        rigid_circle.isKinematic = !turn;
        rigid_circle.velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().isKinematic = !turn;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        stopModificator = (turn) ? 1 : 0;
    }
}
