/*
 * A fire hazard whose "physics" trigger calls BobController.FireBob when Bob's sensor enters.
 * Turning the fire on plays "appearance" and then "looped_fire", and arms the trigger 0.3 s later.
 * Turning it off disarms the trigger at once and plays "fade". In Interval mode, the end of the
 * appearance starts a timer chain. After WithFireTime it calls FireOff and waits for the
 * skeleton's next End event. It then waits WithoutFireTime, calls FireOn, and the cycle repeats.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ItemFire : BaseItem
{
    public enum FireType
    {
        Always,
        Interval
    }

    [HideInInspector]
    public bool IsOn = true;


    public FireType CurrentType;

    [HideInInspector]
    public float DelayBeforeStart;

    [HideInInspector]
    public float WithFireTime;

    [HideInInspector]
    public float WithoutFireTime;

    [HideInInspector]
    public float IntervalTime;

    private TriggerExtension triggerExt;

    private SkeletonAnimation graphicsAnimation;


    /// <summary>
    /// The pending trigger activation, kept so that FireOn and FireOff can cancel it.
    /// </summary>
    private Coroutine delayForActivateTriggerCoroutine;

    private float timeForDelayActivateTrigger = 0.3f;

    #region StateSwitcher

    public static int EVENT_SWITCH_ON = 0;

    public static int EVENT_SWITCH_OFF = 1;

    public static int EVENT_SWITCH = 2;
    #endregion

    public override void configurateItem()
    {
        base.configurateItem();

        triggerExt = transform.Find("physics").GetComponent<TriggerExtension>();
        graphicsAnimation = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        if(triggerExt != null)
        {
            triggerExt.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
        }

        // The trigger starts off; FireOn arms it only after the delay.
        SetTriggerIsActive(false);
        if (IsOn)
        {
            if (DelayBeforeStart > 0)
            {
                StartCoroutine(DelayStart());
            }
            else
            {
                // No sound when the fire burns from the start; the delayed start goes through
                // FireOn, which plays the sound.
                FireOn(false);
            }
        }
        else
        {
            // Passing true advances the fade by a full second, so the fire starts out already
            // extinguished.
            FireOff(true);
        }
    }

    public override void OnDisableItem()
    {
        base.OnDisableItem();
        triggerExt.OnTriggerEnter2D_Event -= TriggerExt_OnTriggerEnter2D_Event;
    }

    private void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider)
    {
        // Requires an object named exactly "sensor" whose parent is named exactly "Bob".
        if(_collider.transform.name == "sensor" && _collider.transform.parent.name == "Bob")
        {
            BobController.instance.FireBob();
        }
    }

    private void StartBurnAnimation()
    {
        SendEventType(EVENT_SWITCH_ON, "ToSwitchOn");
        graphicsAnimation.loop = false;
        graphicsAnimation.AnimationName = "appearance";
        graphicsAnimation.Update(Time.deltaTime);
        // FadeAnimation removes this handler, so a fade that starts during the appearance stops
        // the switch to the looped fire.
        graphicsAnimation.AnimationState.Complete += EndStartBurnAnimation;
    }

    private void FadeAnimation(bool immediately = false)
    {
        SendEventType(EVENT_SWITCH_OFF, "ToSwitchOff");
        graphicsAnimation.AnimationState.Complete -= EndStartBurnAnimation;
        graphicsAnimation.loop = false;
        graphicsAnimation.AnimationName = "fade";
        if (immediately)
        {
            // Jumps the fade a full second forward instead of playing it.
            graphicsAnimation.Update(1f);
        }
        else
        {
            graphicsAnimation.Update(Time.deltaTime);
        }
    }

    private void SetTriggerIsActive(bool value)
    {
        // The trigger is armed by activating the whole "physics" object.
        triggerExt.gameObject.SetActive(value);

        
    }

    private void EndStartBurnAnimation(TrackEntry track)
    {
        graphicsAnimation.AnimationState.Complete -= EndStartBurnAnimation;
        graphicsAnimation.loop = true;
        graphicsAnimation.AnimationName = "looped_fire";
        graphicsAnimation.Update(Time.deltaTime);

        if (CurrentType == FireType.Interval)
        {
            // StartIntervalBurning branches on IsOn, and after FireOn that becomes true only when
            // DelayForTrigger finishes.
            StartIntervalBurning();
        }
    }

    private void StartIntervalBurning()
    {
        if (IsOn)
        {
            StartCoroutine(StartBurningTimer());
        }
        else
        {
            StartCoroutine(StartUnBurningTimer());
        }
    }

    private IEnumerator DelayStart()
    {
        yield return new WaitForSeconds(DelayBeforeStart);
        FireOn();
    }

    private IEnumerator StartBurningTimer()
    {
        yield return new WaitForSeconds(WithFireTime);
        FireOff(false);
        // Subscribed after FireOff, so the first End event raised after this point continues the
        // cycle through EndAnimation.
        graphicsAnimation.state.End += EndAnimation;
    }

    private IEnumerator StartUnBurningTimer()
    {
        yield return new WaitForSeconds(WithoutFireTime);
        FireOn();
    }

    private void EndAnimation(TrackEntry track)
    {
        graphicsAnimation.state.End -= EndAnimation;
        StartIntervalBurning();
    }

    public void SwitchFire()
    {
        IsOn = !IsOn;
        SendEventType(ItemFire.EVENT_SWITCH, "ToSwitch");
        if (IsOn)
        {
            FireOn();
        }
        else
        {
            FireOff(false);
        }
    }

    public void FireOff(bool immediately = false)
    {
        // Cancelling the pending activation stops a fire switched off within 0.3 s of FireOn from
        // arming its trigger later.
        if(delayForActivateTriggerCoroutine != null)
        {
            StopCoroutine(delayForActivateTriggerCoroutine);
        }

        IsOn = false;
        SetTriggerIsActive(IsOn);
        FadeAnimation(immediately);
        // "Fire_Start" plays on every FireOff, including the immediate one in configurateItem.
        PlaySound("Fire_Start");
    }

    public void FireOn(bool playSound = true)
    {
        if (delayForActivateTriggerCoroutine != null)
        {
            StopCoroutine(delayForActivateTriggerCoroutine);
        }
        // Restarting replaces any earlier pending activation, so only one arm is ever pending.
        delayForActivateTriggerCoroutine = StartCoroutine(DelayForTrigger(true, timeForDelayActivateTrigger));
        StartBurnAnimation();
        if (playSound)
        {
            PlaySound("Fire_Start");
        }        
    }

    private IEnumerator DelayForTrigger(bool turn, float time)
    {
        yield return new WaitForSeconds(time);

        // IsOn changes only here, after the delay, so it stays false while the fire is still
        // appearing.
        IsOn = turn;
        SetTriggerIsActive(IsOn);
        
    }
}
