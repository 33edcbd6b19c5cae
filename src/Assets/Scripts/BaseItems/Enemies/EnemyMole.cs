/*
 * A mole enemy that buries itself when tapped and resurfaces later, and that pulls Bob to it and
 * plays a grab sequence when it catches him. The tap path runs OnFingerDown, HideMole, the
 * ShowMole coroutine and then Idle. The catch path runs BobDie, a per-frame pull in Update,
 * OnFinishBobMoving and then ShowFinalStatic. Completion events of the main skeleton chain the
 * steps. Both paths share isLocked, and while it is set, taps and the pull are ignored.
 */
using System.Collections;
using DG.Tweening;
using Lean.Touch;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;

public class EnemyMole : BaseEnemy, ICheckpoint
{
    /// <summary>
    /// Seconds the mole stays buried after a tap before it resurfaces.
    /// </summary>
    public float DelayAfterTouch = 4.0f;

    /// <summary>
    /// Four layered skeletons are animated together. The graphics skeleton is the one whose
    /// Complete and Event callbacks drive each sequence. The arm stays hidden until Bob is grabbed.
    /// </summary>
    private SkeletonAnimation graphics;
    private SkeletonAnimation graphic_topsheet;
    private SkeletonAnimation graphic_under;
    private SkeletonAnimation graphic_arm;
    private Collider2D touch;

    private bool isLocked = false;
    private bool moveToMole = false;
    private float speedToMole;
    private Vector3 finishPoint;


    /// <summary>
    /// Each member name is passed through ToString as a Spine animation name, so renaming a member
    /// breaks its animation lookup.
    /// </summary>
    private enum MoleAnimationState
    {
        mole_buries_topsheet,
        mole_buries_under,
        mole_buries,
        mole_grabbed_bob_top,
        mole_grabbed_bob_topsheet,
        mole_grabbed_bob_under,
        mole_grabbed_bob_under_bob,
        mole_static,
        mole_static_topsheet,
        mole_static_under,
        mole_torn,
        mole_torn_topsheet,
        mole_torn_under,
        mole_finish_static_topsheet,
        mole_finish_static_under,
        mole_finish_static_under_bob
    }

    public override void configurateItem()
    {
        base.configurateItem();
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        graphic_topsheet = transform.Find("topsheet").GetComponent<SkeletonAnimation>();
        graphic_under = transform.Find("under").GetComponent<SkeletonAnimation>();
        graphic_arm = transform.Find("arm").GetComponent<SkeletonAnimation>();
        touch = transform.Find("touch").GetComponent<BoxCollider2D>();
        graphic_arm.gameObject.SetActive(false);
        LevelCheckpointService.Instance.onRestore += CheckpointRestore;
        LevelCheckpointService.Instance.onSave += CheckpointSave;
    }

    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();
        LeanTouch.OnFingerDown += OnFingerDown;
    }

    protected override void RemoveLevelItemEvents()
    {
        base.RemoveLevelItemEvents();
        LeanTouch.OnFingerDown -= OnFingerDown;
    }

    public override void OnDisableItem()
    {
        base.OnDisableItem();
        // Stops a pending ShowMole, so a disabled mole does not resurface.
        StopAllCoroutines();
    }

    void OnFingerDown(LeanFinger finger)
    {
        if (IsLevelOnPause || isLocked)
            return;
        if (GetOverlap(finger, touch, LayerMask))
        {
            SendEnemyTapEvent();
            HideMole();
        }
    }

    private void HideMole()
    {
        // Locking blocks further taps. Disabling the trigger stops the buried mole from catching
        // Bob until Idle clears both flags.
        isLocked = true;
        PlaySound("Crab_Hide");
        IsDisableTrigger = true;
        changeAnimState(graphics, MoleAnimationState.mole_buries.ToString(), false);
        changeAnimState(graphic_under, MoleAnimationState.mole_buries_under.ToString(), false);
        changeAnimState(graphic_topsheet, MoleAnimationState.mole_buries_topsheet.ToString(), false);
        StartCoroutine(ShowMole());
    }

    private IEnumerator ShowMole()
    {
        yield return StartCoroutine(Level.Instance.WaitForSeconds(DelayAfterTouch));
        PlaySound("Crab_Show");
        changeAnimState(graphics, MoleAnimationState.mole_torn.ToString(), false);
        changeAnimState(graphic_under, MoleAnimationState.mole_torn_under.ToString(), false);
        changeAnimState(graphic_topsheet, MoleAnimationState.mole_torn_topsheet.ToString(), false);
        // This is subscribed after the torn animations start, so Idle runs when the main one
        // completes. Idle removes itself, so it fires only once.
        graphics.state.Complete += Idle;
    }

    private void Idle(Spine.TrackEntry trackEntry)
    {
        isLocked = false;
        IsDisableTrigger = false;
        graphics.state.Complete -= Idle;
        changeAnimState(graphics, MoleAnimationState.mole_static.ToString(), true);
        changeAnimState(graphic_under, MoleAnimationState.mole_static_under.ToString(), true);
        changeAnimState(graphic_topsheet, MoleAnimationState.mole_static_topsheet.ToString(), true);
    }


    protected override void OnEnterTrigger(Collider2D _collider)
    {
        base.OnEnterTrigger(_collider);
        CheckCollisionBob(_collider);
    }

    protected override void OnStayTrigger(Collider2D _collider)
    {
        base.OnStayTrigger(_collider);
        CheckCollisionBob(_collider);
    }

    void Update()
    {
        // The pull only runs between BobDie and OnFinishBobMoving. It is skipped while the mole is
        // buried, resurfacing or grabbing.
        if (IsLevelOnPause || isLocked)
            return;
        if (moveToMole)
        {
            Vector3 pos = BobController.instance.transform.position;
            // MoveTowards never overshoots finishPoint, and the 0.1 threshold ends the pull once
            // Bob is close.
            pos = Vector3.MoveTowards(pos, finishPoint, Time.deltaTime * speedToMole);
            BobController.instance.transform.position = pos;
            if (Vector3.Distance(pos, finishPoint) < 0.1f)
            {
                moveToMole = false;
                OnFinishBobMoving();
            }
        }
    }

    protected override void BobDie()
    {
        // With only-Bob restore, the mole snapshots its Spine state and registers itself, so a
        // later restore resets it along with Bob.
        if (LevelCheckpointService.Instance.restoreType == LevelCheckpointService.RestoreType.OnlyBob)
        {
            CheckpointSave();
            LevelCheckpointService.Instance.AddItemToRestoredList(this);
        }

        moveToMole = true;
        BobController.instance.StopMoving();
        // Speed is set so the pull takes about 0.1 s. For example, Bob 2 units away gives
        // speedToMole 20, about 0.33 units per frame at 60 fps. The distance is measured to the
        // mole's position rather than to the offset finishPoint, so the time is only approximate.
        float time = 0.1f;
        float distance = Vector3.Distance(BobController.instance.transform.position, transform.position);
        speedToMole = distance / time;
        finishPoint = transform.position;
        // The grab point is 0.126 above the mole and 0.511 to the side that depends on which way
        // Bob faces.
        finishPoint.y += 0.126f;
        if (BobController.instance.isFlipped)
            finishPoint.x += 0.511f;
        else
            finishPoint.x -= 0.511f;
    }

    void OnFinishBobMoving()
    {
        graphic_arm.gameObject.SetActive(true);
        graphics.state.Event += HandleAnimationStateEvent;
        if (BobController.instance.isFlipped)
        {
            // For a flipped Bob, the arm gets a negative x scale and a mirrored local x offset so
            // it stays aligned with the body.
            graphic_arm.transform.localScale = new Vector3(-1, 1, 1);
            Vector3 pos = graphic_arm.transform.localPosition;
            pos.x *= -1;
            graphic_arm.transform.localPosition = pos;
        }

        changeAnimState(graphics, MoleAnimationState.mole_grabbed_bob_under_bob.ToString(), false);
        changeAnimState(graphic_under, MoleAnimationState.mole_grabbed_bob_under.ToString(), false);
        changeAnimState(graphic_topsheet, MoleAnimationState.mole_grabbed_bob_topsheet.ToString(), false);
        changeAnimState(graphic_arm, MoleAnimationState.mole_grabbed_bob_top.ToString(), false);

        graphics.state.Complete += ShowFinalStatic;
        // Locking stops Update from moving Bob again once the grab has begun.
        isLocked = true;
        BobController.instance.GrabByMole();
    }

    private void ShowFinalStatic(Spine.TrackEntry trackEntry)
    {
        graphics.state.Complete -= ShowFinalStatic;
        changeAnimState(graphics, MoleAnimationState.mole_finish_static_under_bob.ToString(), true);
        changeAnimState(graphic_under, MoleAnimationState.mole_finish_static_under.ToString(), true);
        changeAnimState(graphic_topsheet, MoleAnimationState.mole_finish_static_topsheet.ToString(), true);
    }

    private void HandleAnimationStateEvent(TrackEntry trackEntry, Event e)
    {
        Debug.Log("MOLE EVENT");
        if (e.Data.Name == "start_move")
        {
            Vector3 pos = transform.position;
            // This uses the same 0.126 lift as finishPoint but drops the 0.511 side offset, so Bob
            // ends centred on the mole.
            pos.z = 3;
            pos.y += 0.126f;
            BobController.instance.transform.position = pos;
        }
    }

    public void CheckpointSave()
    {
        GetComponent<SpineAnimationCheckpointRestore>().Store();
    }

    public void CheckpointRestore()
    {
        Debug.Log("Mole restore checkpoint");
        // Clearing both flags re-enables taps and cancels any pull in progress before the Spine
        // state is put back.
        moveToMole = false;
        isLocked = false;
        GetComponent<SpineAnimationCheckpointRestore>().Restore();
    }

    private void OnDestroy()
    {
        LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
        LevelCheckpointService.Instance.onSave -= CheckpointSave;
    }
}
