/*
 * Plays one Spine animation on track 0 when StartAnimation is called. The conditional option
 * allows playback only when the current track 0 animation is named in conditionAnimation, or when
 * the track is empty and startIfPrevNone is set. Complete and Interrupt handlers are attached in
 * OnStart, after the new entry starts, and RemoveEvents clears every handler before each new
 * subscription. A named Spine event can raise onAnimationMarkTrigger. The loop, hide, interrupt
 * and pause methods all act on the current track 0 entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Spine;
using Spine.Unity;
using Event = Spine.Event;

[SelectionBase]
public class ItemCustomAnimation : BaseItem
{
    public SkeletonAnimation skeleton;
    public bool loop;
    public UnityEvent onComplete;
    public string soundName;
    [HideInInspector]
    public string animationToStart = "";
    [HideInInspector]
    public bool conditional;
    [HideInInspector]
    public List<string> conditionAnimation = new List<string>();
    [HideInInspector]
    public bool startIfPrevNone;

    protected const int animationIndex = 0;
    /// <summary>
    /// When set, StartAnimation does nothing; the Forbid and UnForbid methods toggle it.
    /// </summary>
    protected bool animationForbidden;
    public UnityEvent onAnimationMarkTrigger;
    /// <summary>
    /// Spine event name that raises onAnimationMarkTrigger; an empty or all-space value disables
    /// it, as IsAnimationTrigger decides.
    /// </summary>
    public string animationTrigger = "";

    public void StartAnimation()
    {
        if (!animationForbidden)
        {
            if (skeleton)
            {
                if (!conditional || IsConditionTrue())
                {
                    // Turns the renderer back on in case HideObject turned it off.
                    if (skeleton.GetComponent<MeshRenderer>())
                    {
                        skeleton.GetComponent<MeshRenderer>().enabled = true;
                    }

                    if (skeleton.AnimationState != null)
                    {
                        // Clearing first keeps repeated StartAnimation calls from stacking
                        // duplicate handlers.
                        RemoveEvents();
                        // Subscribed before SetAnimation so that it sees the new entry's Start
                        // event.
                        skeleton.AnimationState.Start += OnStart;
                        skeleton.AnimationState.SetAnimation(animationIndex, animationToStart, loop);
                        if (IsAnimationTrigger(animationTrigger))
                        {
                            skeleton.AnimationState.Event += OnAnimationMarkTriggerEvent;
                        }
                        // Applies the new animation at once without advancing time.
                        skeleton.Update(0);
                        if (animationToStart == "tap_appears")
                        {
                            PlaySound("TapHint");
                        }
                        else
                        {
                            PlaySound(soundName);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A one-shot handler: it unsubscribes itself, then attaches the Complete and Interrupt
    /// handlers for the entry that has just started.
    /// </summary>
    protected void OnStart(TrackEntry track)
    {
        if (skeleton && skeleton.AnimationState != null)
        {
            skeleton.AnimationState.Start -= OnStart;
        }
        AddEvents();
    }

    protected void AddEvents()
    {
        if (skeleton && skeleton.AnimationState != null)
        {
            skeleton.AnimationState.Complete += onAnimationComplete;
            // An interrupted entry removes all handlers, so an animation replaced before it ends
            // never raises onComplete.
            skeleton.AnimationState.Interrupt += onEventsRemove;
        }
    }

    protected void RemoveEvents()
    {
        if (skeleton && skeleton.AnimationState != null)
        {
            skeleton.AnimationState.Complete -= onAnimationComplete;
            skeleton.AnimationState.Interrupt -= onEventsRemove;
            skeleton.AnimationState.Start -= OnStart;
            skeleton.AnimationState.Event -= OnAnimationMarkTriggerEvent;
        }
    }

    protected void onEventsRemove(TrackEntry trackEntry)
    {
        RemoveEvents();
    }

    public void TurnOnLoop()
    {
        if (skeleton && skeleton.AnimationState != null && skeleton.AnimationState.GetCurrent(0) != null)
        {
            skeleton.AnimationState.GetCurrent(0).Loop = true;
        }
    }

    public void TurnOffLoop()
    {
        if (skeleton && skeleton.AnimationState != null && skeleton.AnimationState.GetCurrent(0) != null)
        {
            skeleton.AnimationState.GetCurrent(0).Loop = false;
        }
    }

    public void HideObject()
    {
        if (skeleton && skeleton.GetComponent<MeshRenderer>())
        {
            skeleton.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    public void InterruptAnimation()
    {
        if (skeleton && skeleton.AnimationState != null && skeleton.AnimationState.GetCurrent(0) != null)
        {
            // A mix duration of 0 clears the track at once instead of blending out.
            skeleton.AnimationState.SetEmptyAnimation(0, 0);
        }
    }

    public void ForbidAnimation()
    {
        animationForbidden = true;
    }

    public void UnForbidAnimation()
    {
        animationForbidden = false;
    }

    protected void onAnimationComplete(TrackEntry trackEntry)
    {
        if (onComplete != null)
        {
            // Handlers are removed before invoking, so a looping animation raises onComplete only
            // once per StartAnimation.
            RemoveEvents();
            onComplete.Invoke();
        }
    }

    /// <summary>
    /// No skeleton gives false; an empty track gives startIfPrevNone; otherwise the result is true
    /// only if the current animation's name is in the list, so an empty list gives false.
    /// </summary>
    protected bool IsConditionTrue()
    {
        if (skeleton)
        {
            if (skeleton.AnimationState.GetCurrent(0) != null)
            {
                for (int i = 0; i < conditionAnimation.Count; i++)
                {
                    if (skeleton.AnimationState.GetCurrent(0).Animation.Name == conditionAnimation[i])
                    {
                        return true;
                    }
                }
            }
            else
            {
                return startIfPrevNone;
            }
        }
        return false;
    }

    protected override void OnPause(bool IsPause)
    {
        base.OnPause(IsPause);
        if (skeleton && skeleton.AnimationState != null && skeleton.AnimationState.GetCurrent(0) != null)
        {
            if (IsPause == true)
            {
                // Resuming sets timeScale to 1, not to the value it had before the pause.
                skeleton.AnimationState.GetCurrent(0).timeScale = 0;
            }
            else
            {
                skeleton.AnimationState.GetCurrent(0).timeScale = 1;
            }
        }
    }


    protected void OnAnimationMarkTriggerEvent(TrackEntry trackEntry, Event e)
    {
        if (e.Data.name == animationTrigger && onAnimationMarkTrigger != null)
        {
            onAnimationMarkTrigger.Invoke();
        }
    }

    public static bool IsAnimationTrigger(string trigger)
    {
        // "" and "   " give false, while " a" gives true, because any character other than a space
        // counts.
        if (trigger == "") return false;
        for (int i = 0; i < trigger.Length; i++)
        {
            if (trigger[i] != ' ') return true;
        }
        return false;
    }
}
