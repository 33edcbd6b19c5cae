/*
 * Drives a frog enemy whose tongue hangs below it and catches Bob on contact; a tap sends the frog
 * to sleep for a while. Three Spine skeletons share the display: topsheet and under are shown
 * while the frog is awake, and graphics replaces topsheet while it sleeps. A tap starts Sleeping,
 * which retracts the tongue, waits sleepTime and then wakes the frog; when the wake-up animation
 * completes, the tongue extends again. While the frog is awake, the tongue trigger reports Bob,
 * and BobDie then snaps Bob under the tongue, plays the grab animations and pulls Bob up to the
 * frog. The isSleep flag is shared by all these paths.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Touch;
using Spine.Unity;
using UnityEngine;

public class EnemyFrog : BaseEnemy, ICheckpoint
{
    private enum FrogAnimationState
    {
		frog_finish_static,
		frog_grabbed_bob_topsheet,
		frog_grabbed_bob_under,
		frog_sleeps,
		frog_static_topsheet,
		frog_static_under,
		frog_torn_sleeps_topsheet,
		frog_torn_sleeps_under,
		frog_wake_up_topsheet,
		frog_wake_up_under
	}

    /// <summary>
    /// Shown only while asleep, in place of graphic_topsheet.
    /// </summary>
    private SkeletonAnimation graphics;
    private SkeletonAnimation graphic_topsheet;
    private SkeletonAnimation graphic_under;
    private SkeletonAnimation graphic_arm;
    private Transform tongue;
    private Collider2D touch;
    /// <summary>
    /// Handle of the tongue-extending TurnTongue started in OnAwaken, kept so that hiding or
    /// grabbing can stop it before it overwrites the tongue scale.
    /// </summary>
    private Coroutine stretchTongue;
    /// <summary>
    /// Tongue scale Y per world unit of length, set by GetLenghtCoefficient.
    /// </summary>
    private float tongueLenghtCoeff;
    private float initTonguleScaleY;
    /// <summary>
    /// True while asleep, waking up or holding Bob; while it is set, taps start no new sleep and
    /// trigger contacts are ignored.
    /// </summary>
    private bool isSleep;
    public float sleepTime = 2f;
    /// <summary>
    /// DepthMask local position at setup, put back on checkpoint restore after CorrectionMaskEvent
    /// has moved it.
    /// </summary>
    private Vector3 initMaskLocalPos;
    /// <summary>
    /// Snapshot of isSleep taken by CheckpointSave.
    /// </summary>
    private bool isSleep_s;

    public override void configurateItem()
    {
        base.configurateItem();

        trigger = transform.Find("tongue/trigger").GetComponent<TriggerExtension>();

        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();        
        graphic_topsheet = transform.Find("topsheet").GetComponent<SkeletonAnimation>();
        graphic_under = transform.Find("under").GetComponent<SkeletonAnimation>();
        touch = transform.Find("touch").GetComponent<BoxCollider2D>();
        tongue = transform.Find("tongue");

        var mask = transform.Find("DepthMask");
        initMaskLocalPos = mask.localPosition;

        // Must run while the tongue still has its authored scale, since that scale becomes
        // initTonguleScaleY.
        GetLenghtCoefficient();
        
        graphics.gameObject.SetActive(false);
        graphic_topsheet.gameObject.SetActive(true);
        graphic_under.gameObject.SetActive(true);

        // Unsubscribed in OnDestroy so the service stops calling this frog once it is destroyed.
        LevelCheckpointService.Instance.onRestore += CheckpointRestore;
        LevelCheckpointService.Instance.onSave += CheckpointSave;            
    }
    
    /// <summary>
    /// Measures the tongue sprite's world height at scale Y 1, stores the inverse, and puts the
    /// original scale back; a height of 2 units gives 0.5, so a 3-unit tongue needs scale Y 1.5.
    /// </summary>
    private void GetLenghtCoefficient()
    {        
        initTonguleScaleY = tongue.localScale.y;
        var start = tongue.transform.localScale;
        tongue.transform.localScale = new Vector3(start.x, 1f, 1f);
        var height = tongue.GetComponent<SpriteRenderer>().bounds.size.y;
        tongue.transform.localScale = start;
        var tongeHeigh = tongue.GetComponent<SpriteRenderer>().bounds.size;

        tongueLenghtCoeff = 1f / height;
    }

    private IEnumerator StretchTongue(float speed, float delayStart = 0f) {

        yield return new WaitForSeconds(delayStart);
        float timer = 0f;
        while (true) {
            tongue.localScale = new Vector3(tongue.localScale.x, initTonguleScaleY - (float)Math.Sin(timer * speed) * Time.deltaTime * 3f);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    private void StretchTongueTo(float yPos) {

        // Length from the tongue's pivot down to yPos; a yPos above the pivot gives a negative
        // length and so a scale Y at or below zero, which GrabbingBob uses to hide the tongue.
        float lenght = (tongue.position.y - yPos);
        tongue.localScale = new Vector3(tongue.localScale.x, lenght * tongueLenghtCoeff);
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
        StopAllCoroutines();
    }

    private void OnFingerDown(LeanFinger finger)
    {
        if (IsLevelOnPause)
            return;        

        // The tap event is sent even while asleep, but a new sleep starts only when awake.
        if(GetOverlap(finger, touch, LayerMask))
        {
            SendEnemyTapEvent();
            if(!isSleep)
                StartCoroutine(Sleeping());  
                      
        }
    }

    private void TurnToSleep()
    {
        // Swaps topsheet for the sleeping skeleton; under stays visible and plays its own
        // torn-sleep animation.
        graphics.gameObject.SetActive(true);
        graphic_topsheet.gameObject.SetActive(false);

        changeAnimState(graphics, FrogAnimationState.frog_torn_sleeps_topsheet.ToString(), false);
        changeAnimState(graphic_under, FrogAnimationState.frog_torn_sleeps_under.ToString(), false);
        // One-shot handler: Sleep unsubscribes itself, so later completions on this skeleton do
        // not replay the sleep animation.
        graphics.state.Complete += Sleep;

        // Retracts the tongue over 0.3 s; TurnTongue first stops the extending coroutine.
        StartCoroutine(TurnTongue(false, 0.3f));

        PlaySound("Flower_Hide");
	}

    private void Sleep(Spine.TrackEntry trackEntry)
    {
        graphics.state.Complete -= Sleep;
        changeAnimState(graphics, FrogAnimationState.frog_sleeps.ToString(), false);
    }    

    protected override void OnEnterTrigger(Collider2D _collider)
    {
        if (isSleep)
            return;

        base.OnEnterTrigger(_collider);
        CheckCollisionBob(_collider);        
    }

    protected override void OnStayTrigger(Collider2D _collider)
    {
        if (isSleep)
            return;

        base.OnStayTrigger(_collider);
        CheckCollisionBob(_collider);
    }    

    protected override void BobDie()
    {
        // With bob-only restores, the frog stores its state now and adds itself to the service's
        // restored list.
        if(LevelCheckpointService.Instance.restoreType == LevelCheckpointService.RestoreType.OnlyBob)
        {
            CheckpointSave();
            LevelCheckpointService.Instance.AddItemToRestoredList(this);
        }

        OnCatchBob();
    }

    private void OnCatchBob()
    {
        tongue.GetComponent<SpriteRenderer>().sortingOrder = 79;
	
		var bob = BobController.instance.transform;
		// Centers Bob horizontally under the tongue, keeping his height, before the tongue is
		// stretched down to him.
		bob.position = new Vector3(tongue.position.x, bob.position.y);

        // Stops the extend coroutine so it cannot grow the tongue back past Bob.
        if (stretchTongue != null)
            StopCoroutine(stretchTongue);

        StretchTongueTo(bob.position.y + 0.5f);

        BobController.instance.GrabByFrog();

        GrabBob();
    }

    private void WakeUp()
    {
        graphics.gameObject.SetActive(false);
        graphic_topsheet.gameObject.SetActive(true);
        graphic_under.gameObject.SetActive(true);

        changeAnimState(graphic_topsheet, FrogAnimationState.frog_wake_up_topsheet.ToString(), false);
        changeAnimState(graphic_under, FrogAnimationState.frog_wake_up_under.ToString(), false);
        // OnAwaken unsubscribes itself, so only this wake-up's completion switches to the looping
        // static animations.
        graphic_topsheet.state.Complete += OnAwaken;

        PlaySound("Flower_Open");
	}

    private void OnAwaken(Spine.TrackEntry trackEntry)
    {
        graphic_topsheet.state.Complete -= OnAwaken;
        changeAnimState(graphic_topsheet, FrogAnimationState.frog_static_topsheet.ToString(), true);
        changeAnimState(graphic_under, FrogAnimationState.frog_static_under.ToString(), true);
        // Because isSleep is cleared here and not at the start of WakeUp, taps and catches stay
        // off until the wake-up animation ends.
        isSleep = false;
                
        // Extends the tongue from zero to its initial scale over 1 s; the handle lets a later
        // sleep or grab stop it.
        stretchTongue = StartCoroutine(TurnTongue(true, 1f));
    }

    private void GrabBob()
    {
        // Reuses isSleep so that taps and further trigger contacts are ignored once Bob is held.
        isSleep = true;

        changeAnimState(graphic_topsheet, FrogAnimationState.frog_grabbed_bob_topsheet.ToString(), false);
        // Removing before adding keeps a single subscription if the frog grabs Bob more than once.
        graphic_topsheet.state.Event -= HandleAnimationStateEvent;
        graphic_topsheet.state.Event += HandleAnimationStateEvent;

        changeAnimState(graphic_under, FrogAnimationState.frog_grabbed_bob_under.ToString(), false);

        StartCoroutine(GrabbingBob());           

        if (stretchTongue != null)
            StopCoroutine(stretchTongue);
    }

    /// <summary>
    /// Moves Bob over 1 s from where he was caught to 0.4 units above the frog, at z 3, shortening
    /// the tongue so its tip stays 0.5 units above him; the tongue is hidden once its scale reaches
    /// zero, and in any case after the loop.
    /// </summary>
    private IEnumerator GrabbingBob()
	{
        float time = 1f;
		var bob = BobController.instance.transform;
        var start = bob.position;
        var end = transform.position + Vector3.up * 0.4f;
        
        start.z = 3f;
        end.z = 3f;
		float t = 0;

        while (t <= 1f)
        {
           bob.position = Vector3.Lerp(start, end, t);

            if (tongue.gameObject.activeSelf)
            {
                StretchTongueTo(bob.position.y + 0.5f);
                if(tongue.localScale.y <= 0f)
                    tongue.gameObject.SetActive(false);
            }
            yield return null;
			t += Time.deltaTime / time;
		}

        tongue.gameObject.SetActive(false);
	}

    /// <summary>
    /// Lerps tongue scale Y from 0 to initTonguleScaleY when showing, or from the current value to
    /// 0 when hiding, over time seconds; the final assignment sets the exact end value, because the
    /// loop can stop with t just under 1, and a time of 0 or less jumps straight to it.
    /// </summary>
    IEnumerator TurnTongue(bool show, float time = 0.3f)
    {
        // Hiding first stops a running extend so the two coroutines do not fight over the scale.
        if(!show)
            if(stretchTongue != null)
                StopCoroutine(stretchTongue);

        float start = show ? 0f : tongue.localScale.y;
        float end = show ? initTonguleScaleY : 0f;        
    
        if(time > 0)
        { 
            for (float t = 0; t <= 1; t += Time.deltaTime / time)
            { 
                tongue.localScale = new Vector3(tongue.localScale.x, Mathf.Lerp(start, end, t), 1f);
                yield return null;
            }

        }
       
        tongue.localScale = new Vector3(tongue.localScale.x, end, 1f);
        yield return null;
        
    }

    void HandleAnimationStateEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "mask_turn_off")
        {            
            StartCoroutine(CorrectionMaskEvent());
        }
    }

    private IEnumerator CorrectionMaskEvent()
    {
        // Moves DepthMask to a fixed depth 0.1 s after the grab animation's event;
        // CheckpointRestore puts it back at initMaskLocalPos.
        yield return new WaitForSeconds(.1f);

        var mask = transform.Find("DepthMask");
        mask.localPosition = new Vector3(mask.localPosition.x, mask.localPosition.y, 4.885f);

        yield return null;
    }

    private IEnumerator Sleeping()
    {
        // Set before TurnToSleep so that a second tap during the sleep cannot start another
        // Sleeping.
        isSleep = true;
        TurnToSleep();
        yield return new WaitForSeconds(sleepTime);
        WakeUp();       
    }


    public void CheckpointSave()
    {
        isSleep_s = isSleep;

        // The SpineAnimationCheckpointRestore component on this GameObject stores the animation
        // state.
        GetComponent<SpineAnimationCheckpointRestore>().Store();
    }

    public void CheckpointRestore()
    {
        Debug.Log("Frog restore checkpoint");

        isSleep = isSleep_s;

        // A grab may have hidden the tongue, so it is shown again before the animation state is
        // restored.
        tongue.gameObject.SetActive(true);

        GetComponent<SpineAnimationCheckpointRestore>().Restore();
        transform.Find("DepthMask").localPosition = initMaskLocalPos;

        // An awake frog regrows its tongue from zero over 0.3 s; a sleeping one leaves the tongue
        // scale as it is.
        if(!isSleep)
		    StartCoroutine(TurnTongue(true, 0.3f));
    }

    void OnDestroy()
    {
        LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
        LevelCheckpointService.Instance.onSave -= CheckpointSave;
    }

}
