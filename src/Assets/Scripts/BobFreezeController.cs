/*
 * Freezes the shared BobController singleton in place and lets the player break it free.
 * StartFreeze saves Bob's speed and sets it to zero, blocks and disables Bob, stops his animation
 * and spawns a freeze object that Update keeps on this object's position. The freeze ends through
 * StopFreeze in one of two ways: enough taps land on Bob's touch collider, or, if DelayToDead is
 * positive, the countdown runs out and FireBob is then called. StopFreeze restores the saved speed
 * and flags and destroys the freeze object.
 */
using Lean.Touch;
using UnityEngine;

public class BobFreezeController : MonoBehaviour
{
    private float BobSpeed;

    private bool BobFreeze;

    private int deltaTap;
    private float deltaDelay;

    private bool countingTimer;

    public float DelayToDead = 3f;
    public int CountTapToDestruct = 3;


    public GameObject FreezeObj;
    private GameObject deltaFreezeObj;

    private void Awake()
    {
        BobController.instance.OnFingerDownEvent += Instance_OnFingerDownEvent;
    }

    public void StartFreeze()
    {
        // A second StartFreeze while frozen returns here, so the saved speed is not overwritten by
        // the zero set below.
        if (BobFreeze)
        {
            return;
        }

        BobSpeed = BobController.instance.Speed;
        BobController.instance.Speed = 0;

        BobController.instance.isBlocked = true;
        BobController.instance.isDisableBob = true;

        BobController.instance.bob_animation.timeScale = 0;

        deltaFreezeObj = Instantiate(FreezeObj, transform.position, Quaternion.identity);

        deltaTap = CountTapToDestruct;

        // With DelayToDead at zero or below the countdown never starts, and only taps can end the
        // freeze.
        if (DelayToDead > 0)
        {
            countingTimer = true;
            deltaDelay = DelayToDead;
        }

        BobFreeze = true;
    }

    public void StopFreeze()
    {
        if (!BobFreeze)
        {
            return;
        }

        BobController.instance.Speed = BobSpeed;
        BobSpeed = 0;

        Destroy(deltaFreezeObj);

        BobController.instance.isBlocked = false;
        BobController.instance.isDisableBob = false;

        BobController.instance.bob_animation.timeScale = 1;

        deltaTap = 0;
        deltaDelay = 0;

        BobController.instance.isTouchDownIteractionLock = true;

        BobFreeze = false;
        countingTimer = false;
    }

    private void Update()
    {
        if (!BobFreeze)
        {
            return;
        }

        if (deltaFreezeObj != null)
        {
            deltaFreezeObj.transform.position = transform.position;
        }

        if (countingTimer)
        {
            if (deltaDelay > 0)
            {
                deltaDelay -= Time.deltaTime;
            }
            else
            {
                // Only timer expiry fires Bob after releasing him; a release by taps does not call
                // FireBob.
                StopFreeze();

                BobController.instance.FireBob();
            }
        }
    }

    private void Instance_OnFingerDownEvent(object sender, LeanFingerEventArgs e)
    {
        if (!BobFreeze)
        {
            return;
        }      

        if (deltaTap <= 0)
        {
            return;
        }

        if (!e.leanFinger.IsOverGui)
        {
            if (GetOverlap(e.leanFinger, BobController.instance.touchCollider, BobController.instance.LayerMask))
            {
                print("tap tap");
                deltaTap--;
                if (deltaTap <= 0)
                {
                    StopFreeze();
                }
                return;
            }
        }
    }

    public bool GetOverlap(LeanFinger finger, Collider2D ItemCollider, LayerMask LayerMask)
    {
        // Takes the finger's world point at depth 1.0 and checks whether the collider found there
        // on LayerMask is exactly Bob's touch collider. On a hit it also sets
        // LeanTouch.LevelItemUse.
        Collider2D OtherCollider = Physics2D.OverlapPoint(finger.GetWorldPosition(1.0f), LayerMask);

        if (OtherCollider == ItemCollider)
        {
            LeanTouch.LevelItemUse = true;
            return true;
        }

        return false;
    }
}
