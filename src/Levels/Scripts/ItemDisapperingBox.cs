/*
 * A box that, once a player sensor touches it, waits, blinks, vanishes, stays gone, blinks back
 * and turns solid again. Update runs this as a timer-driven state machine. Each phase method sets
 * CurrentState and loads deltaTime with that phase's duration, and Update counts it down before
 * calling the next phase method. The colliders list tracks the player sensors inside the trigger
 * and is what starts a cycle. configurateItem must run before any trigger event, because it
 * creates the list and caches the "physics" and "graphics" children.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDisapperingBox : BaseItem
{
    /// <summary>
    /// Update advances these in the order BeforeHiding, Hidding, Hidden, Showing, AfterShowing,
    /// Show; Hide is assigned only for a moment inside HideBox.
    /// </summary>
    private enum state
    {
        BeforeHiding,
        Hidding,
        Hide,
        Hidden,
        Showing,
        AfterShowing,
        Show
    }

    private state CurrentState = state.Show;
    private TriggerExtension triggerExt;
    private SpriteRenderer graphics;
    private float step = 1f;

    /// <summary>
    /// Distinct player sensor colliders now inside the trigger; AddCollider skips duplicates, so
    /// Count is the number of distinct sensors.
    /// </summary>
    private List<Collider2D> colliders;

    private BlinkingEffect blinking;

    /// <summary>
    /// These durations are in seconds, because Update subtracts Time.deltaTime from them; a zero
    /// value ends that phase on the next frame.
    /// </summary>
    public float DelayBeforeHiding = 0;

    public float TimeToHide;

    public float TimeIsHidden;

    public float TimeToShow;

    public float DelayAfterShowing;


    public const int EVENT_START_SHOW_PRESSED = 0;
    public const int EVENT_END_SHOW_UNPRESSED = 1;
    public const int EVENT_START_HIDE_PRESSED = 2;
    public const int EVENT_END_HIDE_UNPRESSED = 3;

    /// <summary>
    /// Time left in the current phase; the state advances only on a frame where this is already
    /// zero or below.
    /// </summary>
    float deltaTime;

    public override void configurateItem()
    {
        base.configurateItem();

        colliders = new List<Collider2D>();

        // Transform.Find returns null when no child has that name, so a missing "physics" or
        // "graphics" child makes GetComponent throw here.
        triggerExt = transform.Find("physics").GetComponent<TriggerExtension>();
        graphics = transform.Find("graphics").GetComponent<SpriteRenderer>();
        blinking = graphics.transform.GetComponent<BlinkingEffect>();

        if (triggerExt != null)
        {
            triggerExt.OnTriggerExit2D_Event += TriggerExt_OnTriggerExit2D_Event;
            triggerExt.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
        }
    }

    private void TriggerExt_OnTriggerExit2D_Event(Collider2D coll)
    {
        if (GetCollider(coll))
        {
            RemoveCollider(coll);
        }
        else
        {
            return;
        }
    }

    private void TriggerExt_OnTriggerEnter2D_Event(Collider2D coll)
    {
        // Both tests are substring matches, so any tag containing "Player" and any object name
        // containing "sensor" qualify.
        if ((coll.transform.tag.Contains("Player")) && (coll.transform.name.Contains("sensor")))
        {
            AddCollider(coll);
        }
        else
        {
            return;
        }
    }

    private bool GetCollider(Collider2D coll)
    {
        return colliders.Contains(coll);
    }

    private void RemoveCollider(Collider2D coll)
    {
        if (colliders.Contains(coll))
        {
            colliders.Remove(coll);
        }
    }

    private void AddCollider(Collider2D coll)
    {
        if (!colliders.Contains(coll))
        {
            colliders.Add(coll);
        }
        else
        {
            return;
        }

        // DelayDisappearBox is called only here, so a cycle starts only when the first sensor
        // enters while the box is fully shown. A sensor still tracked when the box returns to Show
        // starts nothing until the list empties and a sensor enters again.
        if (colliders.Count == 1 && CurrentState == state.Show)
        {
            DelayDisappearBox();
        }
    }

    private void AppearBox()
    {
        CurrentState = state.Showing;
        deltaTime = TimeToShow;
        // The blink lasts exactly as long as the showing phase.
        blinking.spriteBlinkingTotalDuration = deltaTime;
        blinking.StartBlinking();
    }

    private void DelayDisappearBox()
    {
        deltaTime = DelayBeforeHiding;
        CurrentState = state.BeforeHiding;
    }

    private void DisappearBox()
    {
        CurrentState = state.Hidding;
        deltaTime = TimeToHide;
        blinking.spriteBlinkingTotalDuration = deltaTime;
        blinking.StartBlinking();
    }

    private void HideBox()
    {
        CurrentState = state.Hide;
        // A trigger collider does not block bodies, so things pass through while the box is
        // hidden; AfterShowBox makes it solid again.
        triggerExt.GetComponent<BoxCollider2D>().isTrigger = true;
        graphics.gameObject.SetActive(false);
        deltaTime = TimeIsHidden;
        // Hide is overwritten at once, so Update sees Hidden and calls AppearBox after
        // TimeIsHidden.
        CurrentState = state.Hidden;
    }

    private void ShowBox()
    {
        CurrentState = state.AfterShowing;
        deltaTime = DelayAfterShowing;
        // The graphics return before the collider turns solid; solidity comes only after
        // DelayAfterShowing.
        graphics.gameObject.SetActive(true);
    }

    private void AfterShowBox()
    {
        CurrentState = state.Show;
        triggerExt.GetComponent<BoxCollider2D>().isTrigger = false;
    }

    private void Update()
    {
        print(CurrentState.ToString());
        // With 0.05 s left and a 0.1 s frame, deltaTime becomes -0.05 and this frame returns; the
        // switch happens on the next frame, so each phase lasts at least one frame longer than its
        // duration.
        if (deltaTime > 0)
        {
            deltaTime -= Time.deltaTime;
            return;
        }

        if (CurrentState == state.BeforeHiding)
        {
            DisappearBox();
        }
        else if (CurrentState == state.Hidding)
        {
            HideBox();
        }
        else if (CurrentState == state.Hidden)
        {
            AppearBox();
        }
        else if (CurrentState == state.Showing)
        {
            ShowBox();
        }
        else if (CurrentState == state.AfterShowing)
        {
            AfterShowBox();
        }
    }
}
