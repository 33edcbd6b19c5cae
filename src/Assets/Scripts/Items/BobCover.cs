/*
 * A level item that gives Bob its CoverType ability when his sensor enters its trigger.
 * ChangeCover freezes Bob and plays the shell-change animation on both skeletons while the cover
 * slides onto him. A Bob animation event changes the cover's draw order, and animation completion
 * grants the ability, restarts Bob and hides the cover. Position, active state and animation are
 * saved and restored at level checkpoints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

[SelectionBase]
public class BobCover : BaseItem, ICheckpoint {
    public static int ON_BOB_ENTER_EVENT;
    public string CoverType;
    private TriggerExtension triggerExt;
    private SkeletonAnimation clouds;
    private SkeletonAnimation graphics;
    private float timer;
    private Vector3 pos_s;
    private bool activeGO_s;
    public override void configurateItem()
    {
        base.configurateItem();
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        triggerExt = transform.Find("physics").GetComponent<TriggerExtension>();
        clouds = transform.Find("clouds").GetComponent<SkeletonAnimation>();
        LevelCheckpointService.Instance.onRestore += CheckpointRestore;
        LevelCheckpointService.Instance.onSave += CheckpointSave;
    }

    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();

        if (triggerExt != null)
        {
            triggerExt.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
        }
    }

    /// <summary>
    /// The empty override means the base disable behaviour does not run.
    /// </summary>
    public override void OnDisableItem()
    {
    }

    private void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider)
    {
        // Only a collider named "sensor" whose parent is named "Bob" counts, the name BobSpawner
        // gives a spawned Bob.
        if (_collider.transform.name == "sensor" && _collider.transform.parent.name == "Bob")
        {
            BobController.instance.isDisableBob = true;
            StartCoroutine(ChangeCover());
        }
    }

    private IEnumerator Timer()
    {
        while (true)
        {
            timer += Time.deltaTime;
            yield return null;
        }       
    }

    private IEnumerator ChangeCover()
    {
        if (BobController.instance.abilityController.onStartChangeAbility != null)
        {
            BobController.instance.abilityController.onStartChangeAbility(CoverType);
        }

        timer = 0;

        BobController.instance.isBlocked = true;
        BobController.instance.Stop();
        BobController.instance.TurnPhysics(false);
        BobController.instance.changeAnimState(BobController.AnimStates.change_of_shell);
        // Each handler removes itself when it fires. OnBobEvent waits for the "change_of_shell"
        // event, while OnAllComplete fires on the first Complete of any track entry.
        BobController.instance.bob_animation.AnimationState.Event += OnBobEvent;
        BobController.instance.bob_animation.AnimationState.Complete += OnAllComplete;
        graphics.AnimationState.SetAnimation(0, "change_of_shell2", false);
        yield return StartCoroutine(MoveCoverToBob());
       
        yield return null;
    }

    private void OnAllComplete(TrackEntry trackEntry)
    {
        BobController.instance.abilityController.ChangeAbility(CoverType, true);
        BobController.instance.bob_animation.AnimationState.Complete -= OnAllComplete;
        BobController.instance.isBlocked = false;
        BobController.instance.isDisableBob = false;
        BobController.instance.Go();
        BobController.instance.TurnPhysics(true);
        BobController.instance.changeAnimState(BobController.AnimStates.go);
        // Deactivating the cover also stops any of its running coroutines.
        this.gameObject.SetActive(false);
    }

    private IEnumerator MoveCoverToBob()
    {
        // The horizontal distance, truncated to whole units, scales the x offset: a cover 3.7
        // units away gives 3 and an offset of (0.15, -0.1).
        int distance = (int)Mathf.Abs(transform.position.x - BobController.instance.transform.position.x);
        Vector3 offset = new Vector3(0.05f * distance, -0.1f);
        float time = 0.6661025f;
        Vector3 start = transform.position;
        Vector3 pos;
        // Bob's position is re-read each frame so the cover follows him over about 0.666 seconds.
        // The assignment after the loop snaps to the end point, which t usually stops short of.
        for (float t = 0; t <= 1; t += Time.deltaTime / time)
        {
            pos = BobController.instance.transform.position;
            transform.position = Vector3.Lerp(start, pos + offset, t);
            yield return null;
        }
        pos = BobController.instance.transform.position;
        transform.position = pos + offset;
    }

    private void OnBobEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "change_of_shell")
        {
            Debug.Log(timer);
            BobController.instance.bob_animation.AnimationState.Event -= OnBobEvent;
            // Sets the cover's draw order at the shell-change event; CheckpointRestore resets it
            // to -20.
            graphics.GetComponent<MeshRenderer>().sortingOrder = 81;
        }
    }

    public void CheckpointSave()
    {
        pos_s = this.transform.position;
        activeGO_s = this.gameObject.activeSelf;
        // A SpineAnimationCheckpointRestore component on the same object stores and restores the
        // animation state.
        GetComponent<SpineAnimationCheckpointRestore>().Store();
    }

    public void CheckpointRestore()
    {
        this.gameObject.SetActive(activeGO_s);
        graphics.GetComponent<MeshRenderer>().sortingOrder = -20;
        this.transform.position = pos_s;
        GetComponent<SpineAnimationCheckpointRestore>().Restore();
    }

    void OnDestroy()
    {
        LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
        LevelCheckpointService.Instance.onSave -= CheckpointSave;
    }
}
