/*
 * One of a linked pair of rabbits that hide and emerge in bushes, with one visible at a time. A
 * tap on the visible rabbit plays its hide animation. When that completes, HideComplete makes
 * otherRabbit emerge through ShowRabbit, and ShowComplete unlocks it. A locked rabbit ignores taps
 * and trigger contacts. On catching Bob, BobDie locks the rabbit and OnFinishBobMoving plays the
 * grab. Checkpoints store both flags and the Spine state.
 */
using Lean.Touch;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;

[SelectionBase]
public class EnemyRabbit : BaseEnemy, ICheckpoint
{
    private SkeletonAnimation graphics;
    private SkeletonAnimation graphic_topsheet;
    private Collider2D touch;
    private bool isLocked = false;
    /// <summary>
    /// The partner rabbit that emerges when this one hides. It must be assigned for the tap cycle
    /// to work.
    /// </summary>
    public EnemyRabbit otherRabbit;
    /// <summary>
    /// Only the rabbit with IsFirst starts visible. The other starts hidden, locked and with its
    /// trigger disabled.
    /// </summary>
    public bool IsFirst;
    private bool moveToRabbit = false;
    private float speedToRabbit;

    /// <summary>
    /// Copies of IsDisableTrigger and isLocked taken at checkpoint save and put back on restore.
    /// </summary>
    private bool isDisableTrigger_s;
    private bool isLocked_s;

    public override void configurateItem()
    {
        base.configurateItem();
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        graphic_topsheet = transform.Find("graphics_topsheet").GetComponent<SkeletonAnimation>();
        graphic_topsheet.gameObject.SetActive(false);
        touch = transform.Find("touch").GetComponent<BoxCollider2D>();
        if (!IsFirst)
        {
            isLocked = true;
            IsDisableTrigger = true;
            changeAnimState(graphics, "rabbit_in_bushes", true);
        }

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

    void OnFingerDown(LeanFinger finger)
    {
        if (IsLevelOnPause || isLocked)
            return;
        if (GetOverlap(finger, touch, LayerMask))
        {
            HideOnTapRabbit();
            SendEnemyTapEvent();
        }
    }

    private void HideOnTapRabbit()
    {
        isLocked = true;
        IsDisableTrigger = true;
        changeAnimState(graphics, "rabbit_disappear_bushes", false);
        // HideComplete runs when the hide animation finishes and then removes itself, so it fires
        // once per tap.
        graphics.state.Complete += HideComplete;
        PlaySound("Lizard_Hiding");
    }

    private void HideComplete(Spine.TrackEntry trackEntry)
    {
        graphics.state.Complete -= HideComplete;
        changeAnimState(graphics, "rabbit_in_bushes", true);
        otherRabbit.ShowRabbit();
    }

    public void ShowRabbit()
    {
        // The trigger stays disabled while the rabbit emerges. ShowComplete clears it and the lock
        // when the animation ends.
        isLocked = true;
        changeAnimState(graphics, "rabbit_emerges_bushes", false);
        graphics.state.Complete += ShowComplete;
        PlaySound("Lizard_Appearing_Bush");
    }

    private void ShowComplete(Spine.TrackEntry trackEntry)
    {
        isLocked = false;
        IsDisableTrigger = false;
        graphics.state.Complete -= ShowComplete;
        changeAnimState(graphics, "rabbit_static", true);
    }

    void Update()
    {
        if (IsLevelOnPause || isLocked)
            return;
        if (moveToRabbit)
        {
            Vector3 pos = BobController.instance.transform.position;
            pos = Vector3.MoveTowards(pos, transform.position, Time.deltaTime * speedToRabbit);
            BobController.instance.transform.position = pos;
            if (Vector3.Distance(pos, transform.position) < 0.1f)
            {
                moveToRabbit = false;
                OnFinishBobMoving();
            }
        }
    }

    protected override void OnEnterTrigger(Collider2D _collider)
    {
        // A locked rabbit, hidden or mid-animation, skips both the base handling and the Bob
        // check.
        if (isLocked)
            return;
        base.OnEnterTrigger(_collider);
        CheckCollisionBob(_collider);
    }

    protected override void OnStayTrigger(Collider2D _collider)
    {
        if (isLocked)
            return;
        base.OnStayTrigger(_collider);
        CheckCollisionBob(_collider);
    }

    protected override void BobDie()
    {
        if (LevelCheckpointService.Instance.restoreType == LevelCheckpointService.RestoreType.OnlyBob)
        {
            CheckpointSave();
            LevelCheckpointService.Instance.AddItemToRestoredList(this);
        }

        // Locking makes Update return early, so the moveToRabbit pull does not run. Instead,
        // OnFinishBobMoving is called directly and snaps Bob into place.
        isLocked = true;
        moveToRabbit = true;
        BobController.instance.StopMoving();
        float time = 0.1f;
        float distance = Vector3.Distance(BobController.instance.transform.position, transform.position);
        speedToRabbit = distance / time;
        OnFinishBobMoving();
    }

    void OnFinishBobMoving()
    {
        // Pending hide or show handlers are dropped, so an unfinished tap cycle cannot change the
        // animation or wake the other rabbit after the grab.
        graphics.state.Complete -= HideComplete;
        graphics.state.Complete -= ShowComplete;
        changeAnimState(graphics, "rabbit_grabbed_bob", false);
        graphics.state.Complete += ShowFinalStatic;
        graphic_topsheet.gameObject.SetActive(true);
        graphic_topsheet.state.SetAnimation(0, "rabbit_grabbed_bob_topsheet", false);
        BobController.instance.GrabByRabbit();
        Vector3 pos = transform.position;
        // Bob is placed 0.124 below the rabbit for the grab animation.
        pos.y -= 0.124f;
        BobController.instance.transform.position = pos;
    }

    private void ShowFinalStatic(Spine.TrackEntry trackEntry)
    {
        graphics.state.Complete -= ShowFinalStatic;
        changeAnimState(graphics, "rabbit_finish_static", true);
    }

    private void test(Spine.TrackEntry trackEntry)
    {
        Debug.Log(trackEntry);
    }

    public void CheckpointSave()
    {
        isDisableTrigger_s = IsDisableTrigger;
        isLocked_s = isLocked;
        GetComponent<SpineAnimationCheckpointRestore>().Store();
    }

    public void CheckpointRestore()
    {
        // Removing all three handlers first ensures no callback from before the restore fires
        // afterwards.
        graphics.state.Complete -= HideComplete;
        graphics.state.Complete -= ShowComplete;
        graphics.state.Complete -= ShowFinalStatic;

        Debug.Log("Rabbit restore checkpoint");
        moveToRabbit = false;
        isLocked = isLocked_s;
        IsDisableTrigger = isDisableTrigger_s;
        // A rabbit saved as hidden re-enters the in-bushes loop through HideComplete. That method
        // ignores its argument and also makes otherRabbit emerge.
        if (IsDisableTrigger)
            HideComplete(null);
        GetComponent<SpineAnimationCheckpointRestore>().Restore();
    }

    private void OnDestroy()
    {
        LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
        LevelCheckpointService.Instance.onSave -= CheckpointSave;
    }
}
