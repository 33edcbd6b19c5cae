/*
 * Base for enemies that take enter, stay and exit events from a child "trigger" object, drop them
 * while the disable flag is set and pass the rest to overridable hooks. configurateItem must run
 * before AddLevelItemEvents so the trigger reference exists when the handlers are attached, and
 * OnDisableItem detaches them again. A bullet hit destroys the object once. OnComplete and OnFail
 * freeze the body. A confirmed collision with Bob raises an event through SendEventType.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class BaseEnemy : BaseItem
{

    protected Rigidbody2D rigid;
    protected TriggerExtension trigger;
    private bool isDisableTrigger = false;
    protected bool IsDead = false;

    protected bool IsDisableTrigger
    {
        get { return isDisableTrigger; }
        // Deactivating the trigger object stops its physics callbacks, and the handlers below also
        // check this flag. The setter dereferences trigger, so it needs the trigger to have been
        // found.
        set
        {
            isDisableTrigger = value;
            trigger.gameObject.SetActive(!value);
        }
    }

    public override void configurateItem()
    {
        base.configurateItem();

        // A missing "trigger" child makes Find return null and GetComponent throw. The catch
        // prints the error and leaves trigger null while rigid keeps what was found, which is why
        // later code checks trigger for null.
        try
        {
            rigid = GetComponent<Rigidbody2D>();

            trigger = transform.Find("trigger").GetComponent<TriggerExtension>();
        }
        catch (System.Exception e)
        {
            print(e);
        }
    }

    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();

        if (trigger != null)
        {
            trigger.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
            trigger.OnTriggerStay2D_Event += TriggerExt_OnTriggerStay2D_Event;
            trigger.OnTriggerExit2D_Event += TriggerExt_OnTriggerExit2D_Event;
        }
    }

    public override void OnDisableItem()
    {
        base.OnDisableItem();

        StopAllCoroutines();

        if (trigger != null)
        {
            trigger.OnTriggerEnter2D_Event -= TriggerExt_OnTriggerEnter2D_Event;
            trigger.OnTriggerStay2D_Event -= TriggerExt_OnTriggerStay2D_Event;
            trigger.OnTriggerExit2D_Event -= TriggerExt_OnTriggerExit2D_Event;
        }
    }

    public virtual void BulletHit()
    {
        // Destroy takes effect at the end of the frame, so without the flag a second hit in the
        // same frame would run this again.
        if (IsDead == false)
        {
            IsDead = true;
            Destroy(gameObject);
        }
    }

    protected virtual void OnEnterTrigger(Collider2D _collider)
    {

    }

    protected virtual void OnStayTrigger(Collider2D _collider)
    {

    }

    protected virtual void OnExitrTrigger(Collider2D _collider)
    {
    }

    private void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider)
    {
        if (IsDisableTrigger == true)
            return;

        OnEnterTrigger(_collider);
    }

    private void TriggerExt_OnTriggerStay2D_Event(Collider2D _collider)
    {
        if (IsDisableTrigger == true)
            return;

        OnStayTrigger(_collider);
    }

    private void TriggerExt_OnTriggerExit2D_Event(Collider2D _collider)
    {
        if (IsDisableTrigger == true)
            return;

        OnExitrTrigger(_collider);
    }

    protected bool CanUpdate = true;

    /// <summary>
    /// Clears CanUpdate, stops coroutines and makes the body Static so physics no longer moves the
    /// enemy after completion.
    /// </summary>
    protected override void OnComplete()
    {
        base.OnComplete();
        CanUpdate = false;
        StopAllCoroutines();

        if (rigid != null)
            rigid.bodyType = RigidbodyType2D.Static;
    }


    /// <summary>
    /// Same freeze as OnComplete, applied on failure.
    /// </summary>
    protected override void OnFail()
    {
        base.OnFail();
        CanUpdate = false;
        StopAllCoroutines();

        if (rigid != null)
            rigid.bodyType = RigidbodyType2D.Static;
    }


    protected void changeAnimState(SkeletonAnimation animation, string newState, bool loop)
    {
        animation.ClearState();

        // Plays on the highest existing track index, e.g. 3 tracks gives track 2, or on track 0
        // when none exist.
        int state = animation.state.Tracks.Count - 1;
        if (state < 0)
            state = 0;

        animation.state.SetAnimation(state, newState.ToString(), loop);
        // Applies the new animation at once instead of waiting for the next frame's update.
        animation.Update(0);
    }

    protected override bool CheckCollisionBob(Collider2D _collider)
    {
        // Only a hit that the base check confirms sends the event, and the result is still
        // returned to the caller.
        if (base.CheckCollisionBob(_collider) == true)
        {
            SendEnemyKillBobEvent();
            return true;
        }

        return false;
    }

    protected virtual void SendEnemyKillBobEvent()
    {
        // Event type 0 marks Bob being caught. SendEnemyTapEvent uses type 1 for a tap.
        SendEventType(0, "OnBobEnterTrigger");
    }
    protected virtual void SendEnemyTapEvent()
    {
        SendEventType(1, "OnEnemyTriggerTap");
    }


}
