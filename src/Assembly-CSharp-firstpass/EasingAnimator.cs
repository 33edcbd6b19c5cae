/*
 * Plays eased UI animations as coroutines on one shared component. Each public call hands Play a
 * target, an animation kind and a setter that maps eased progress from 0 to 1 onto the element.
 * Play keeps one running coroutine for each (target, kind) pair. A new call on the same pair stops
 * the old coroutine first, so an alpha fade and a scale on the same element can run side by side,
 * but two fades cannot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Eased UI animations (alpha, scale, slide) played as coroutines over the frames.
// A new animation of the same kind on the same element replaces the running one.
public class EasingAnimator : MonoBehaviour {

    private static EasingAnimator _instance;
    /// <summary>
    /// Uses the first EasingAnimator found in the scene. If there is none, it creates one on a new
    /// object that survives scene loads.
    /// </summary>
    public static EasingAnimator Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EasingAnimator>();
                if (_instance == null)
                {
                    GameObject go = new GameObject("EasingAnimator");
                    _instance = go.AddComponent<EasingAnimator>();
                    DontDestroyOnLoad(go);
                }
            }
            return _instance;
        }
    }

    enum Kind { alpha, scale, slide }

    /// <summary>
    /// Keyed by element and kind, so each pair has at most one tracked coroutine. Entries are
    /// removed only when a later Play on the same pair replaces them.
    /// </summary>
    private readonly Dictionary<(UnityEngine.Object, Kind), Coroutine> running = new Dictionary<(UnityEngine.Object, Kind), Coroutine>();

    public void AlphaAnimUI(CanvasGroup target, float from, float to, float duration, EasingFunction.Ease ease = EasingFunction.Ease.Linear, float delay = 0)
    {
        // Linear blend of the eased progress p. For example, from 1 to 0 at p 0.25 gives alpha
        // 0.75.
        Play(target, Kind.alpha, duration, delay, ease, p => target.alpha = from + (to - from) * p);
    }

    public void AlphaAnimUI(Image target, float from, float to, float duration, EasingFunction.Ease ease = EasingFunction.Ease.Linear, float delay = 0)
    {
        Play(target, Kind.alpha, duration, delay, ease, p =>
        {
            Color c = target.color;
            c.a = from + (to - from) * p;
            target.color = c;
        });
    }

    public void ScaleElementUI(RectTransform target, Vector3 from, Vector3 to, float duration, EasingFunction.Ease ease = EasingFunction.Ease.Linear)
    {
        Play(target, Kind.scale, duration, 0, ease, p => target.localScale = from + (to - from) * p);
    }

    // local: from/to are local positions (else world positions)
    public void SlideElementUI(RectTransform target, Vector3 from, Vector3 to, float duration, EasingFunction.Ease ease = EasingFunction.Ease.Linear, bool local = false)
    {
        Play(target, Kind.slide, duration, 0, ease, p =>
        {
            if (local) target.localPosition = from + (to - from) * p;
            else target.position = from + (to - from) * p;
        });
    }

    void Play(UnityEngine.Object target, Kind kind, float duration, float delay, EasingFunction.Ease ease, Action<float> apply)
    {
        if (target == null)
        {
            return;
        }
        // The key uses the element itself, so a CanvasGroup and an Image on the same object are
        // tracked apart.
        var key = (target, kind);
        Coroutine old;
        if (running.TryGetValue(key, out old))
        {
            running.Remove(key);
            if (old != null) StopCoroutine(old);
        }

        // The start value is set at once, so the element never shows its old value while a delay
        // runs.
        apply(0f);
        // With no duration and no delay, the end value is set in the same call and no coroutine
        // starts. With a delay but no duration, the coroutine waits out the delay and then sets 1.
        if (duration <= 0 && delay <= 0)
        {
            apply(1f);
            return;
        }
        running[key] = StartCoroutine(Animate(target, duration, delay, EasingFunction.GetEasingFunction(ease), apply));
    }

    IEnumerator Animate(UnityEngine.Object target, float duration, float delay, EasingFunction.Function ease, Action<float> apply)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        float time = 0;
        while (time < duration)
        {
            // Ends quietly if the element is destroyed mid-animation.
            if (target == null) yield break;
            // Progress is elapsed over duration. For example, at 0.25 s of a 0.5 s animation the
            // easing gets 0.5.
            apply(ease(0f, 1f, time / duration));
            yield return null;
            // Time grows after the yield, so the first frame applies progress 0.
            time += Time.deltaTime;
        }
        // Lands exactly on the end value, whatever fraction the last frame reached.
        if (target != null) apply(1f);
    }
}
