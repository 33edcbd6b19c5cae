// Stand-in for LeanTween (classic LTDescr API): tweens advanced on the stand-in engine's frames (Host.Frame) by Time.deltaTime, real easing, callbacks and events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only these nine ease types exist here; LeanTween's own enum has many more, such as easeInQuad or
/// easeOutElastic.
/// </summary>
public enum LeanTweenType { linear, easeOutQuart, easeInCubic, easeOutCubic, easeInOutQuint, easeInBack, easeOutBack, easeInOutBack, easeOutBounce }

public class LTEvent
{
    public int id;
    public object data;

    public LTEvent(int id, object data) { this.id = id; this.data = data; }
}

/// <summary>
/// This LTDescr carries no id, so a tween can only be stopped through cancel(GameObject) or by its
/// target being destroyed, unlike LeanTween, which can also cancel by id.
/// </summary>
public class LTDescr
{
    internal UnityEngine.Object target;
    internal bool hasTarget, started, pingPong;
    internal float time, passed, delay, direction = 1f;
    internal int loopCount;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action init, onComplete, onStart;
    internal Action<float> apply;
    internal Action<float, object> onUpdate;
    internal object onUpdateParam;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEaseLinear() => setEase(LeanTweenType.linear);
    public LTDescr setEaseOutCubic() => setEase(LeanTweenType.easeOutCubic);
    public LTDescr setEaseInBack() => setEase(LeanTweenType.easeInBack);
    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
    public LTDescr setEaseInOutBack() => setEase(LeanTweenType.easeInOutBack);
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; if (loopCount == 0) loopCount = -1; return this; }
    public LTDescr setLoopPingPong(int loops) { pingPong = true; loopCount = loops == -1 ? loops : loops * 2; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float, object> onUpdate, object onUpdateParam = null)
    {
        this.onUpdate = onUpdate;
        if (onUpdateParam != null) this.onUpdateParam = onUpdateParam;
        return this;
    }
    public LTDescr setOnUpdateParam(object onUpdateParam) { this.onUpdateParam = onUpdateParam; return this; }

    // One frame; true when the tween is over (finished, or its target destroyed: then dropped silently).
    internal bool Step(float dt)
    {
        if (hasTarget && target == null) return true;
        if (delay > 0f) { delay -= dt; return false; }
        if (!started)
        {
            started = true;
            init?.Invoke();
            onStart?.Invoke();
        }
        passed = Math.Clamp(passed + dt * direction, 0f, time);
        apply?.Invoke(Eased(passed / time));
        if (direction > 0f ? passed < time : passed > 0f) return false;
        loopCount--;
        if (pingPong) direction = -direction; else passed = 0f;
        if (pingPong && loopCount != 0) return false;
        onComplete?.Invoke();
        return true;
    }

    float Eased(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutQuart: return EasingFunction.EaseOutQuart(0f, 1f, t);
            case LeanTweenType.easeInCubic: return EasingFunction.EaseInCubic(0f, 1f, t);
            case LeanTweenType.easeOutCubic: return EasingFunction.EaseOutCubic(0f, 1f, t);
            case LeanTweenType.easeInOutQuint: return EasingFunction.EaseInOutQuint(0f, 1f, t);
            case LeanTweenType.easeInBack: return EasingFunction.EaseInBack(0f, 1f, t);
            case LeanTweenType.easeOutBack: return EasingFunction.EaseOutBack(0f, 1f, t);
            case LeanTweenType.easeInOutBack: return EasingFunction.EaseInOutBack(0f, 1f, t);
            case LeanTweenType.easeOutBounce: return EasingFunction.EaseOutBounce(0f, 1f, t);
            default: return EasingFunction.Linear(0f, 1f, t);
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static readonly Dictionary<int, List<Action<LTEvent>>> listeners = new Dictionary<int, List<Action<LTEvent>>>();

    static LeanTween()
    {
        Host.Frame += _ => Update();
        Host.Resetting += () => { tweens.Clear(); listeners.Clear(); };
    }

    static void Update()
    {
        if (tweens.Count == 0) return;
        float dt = Time.deltaTime;
        foreach (var d in tweens.ToArray())
        {
            bool over;
            try { over = d.Step(dt); } catch (Exception e) { over = true; Debug.LogException(e); }
            if (over) tweens.Remove(d);
        }
    }

    static LTDescr Add(UnityEngine.Object target, float time, Action init, Action<float> apply)
    {
        var d = new LTDescr { target = target, hasTarget = target is not null, time = time > 0f ? time : 1e-6f, init = init, apply = apply };
        tweens.Add(d);
        return d;
    }

    static LTDescr Float(UnityEngine.Object target, float time, Func<float> get, Action<float> set, float to)
    {
        float from = 0f;
        return Add(target, time, () => from = get(), e => set(from + (to - from) * e));
    }

    static LTDescr Vec(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3> to)
    {
        Vector3 from = default;
        return Add(go, time, () => from = get(), e => set(from + (to() - from) * e));
    }

    static Color Lerp(Color a, Color b, float e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(d => d.target == gameObject);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Vec(gameObject, time, () => t.position, v => t.position = v, () => to);
    }

    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        var t = gameObject.transform;
        return Vec(gameObject, time, () => t.position, v => t.position = v, () => to.position);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Float(gameObject, time, () => t.position.x, v => { var p = t.position; p.x = v; t.position = p; }, to);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Float(gameObject, time, () => t.position.y, v => { var p = t.position; p.y = v; t.position = p; }, to);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Float(gameObject, time, () => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Float(gameObject, time, () => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, to);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Vec(gameObject, time, () => t.localScale, v => t.localScale = v, () => to);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Float(gameObject, time, () => t.localScale.x, v => { var s = t.localScale; s.x = v; t.localScale = s; }, to);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Float(gameObject, time, () => t.localScale.y, v => { var s = t.localScale; s.y = v; t.localScale = s; }, to);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = 0f, end = 0f;
        return Add(gameObject, time, () => { from = t.eulerAngles.z; end = ClosestRot(from, to); },
            e => { var r = t.eulerAngles; t.rotation = Quaternion.Euler(r.x, r.y, from + (end - from) * e); });
    }

    // LeanTween turns the shorter way: the target angle is moved by whole turns next to the start.
    static float ClosestRot(float from, float to)
    {
        float minusWhole = to - 360f, plusWhole = to + 360f;
        float toDiff = Math.Abs(to - from), minusDiff = Math.Abs(minusWhole - from), plusDiff = Math.Abs(plusWhole - from);
        if (toDiff < minusDiff && toDiff < plusDiff) return to;
        return minusDiff < plusDiff ? minusWhole : plusWhole;
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Float(canvasGroup, time, () => canvasGroup.alpha, v => canvasGroup.alpha = v, to);
    }

    // alpha/color act on the Image of the object and of its children; alphaText on the Texts.
    public static LTDescr alpha(RectTransform rectTransform, float to, float time) => GraphicAlpha<Image>(rectTransform, to, time);

    public static LTDescr alphaText(RectTransform rectTransform, float to, float time) => GraphicAlpha<Text>(rectTransform, to, time);

    static LTDescr GraphicAlpha<T>(RectTransform rt, float to, float time) where T : Graphic
    {
        T[] gs = null;
        float from = 1f;
        return Add(rt.gameObject, time, () => { gs = rt.GetComponentsInChildren<T>(); var own = rt.GetComponent<T>(); if (own != null) from = own.color.a; },
            e => { foreach (var g in gs) if (g != null) { var c = g.color; c.a = from + (to - from) * e; g.color = c; } });
    }

    public static LTDescr color(RectTransform rectTransform, Color to, float time)
    {
        Image[] gs = null;
        Color from = Color.white;
        return Add(rectTransform.gameObject, time, () => { gs = rectTransform.GetComponentsInChildren<Image>(); var own = rectTransform.GetComponent<Image>(); if (own != null) from = own.color; },
            e => { var c = Lerp(from, to, e); foreach (var g in gs) if (g != null) g.color = c; });
    }

    public static LTDescr value(float from, float to, float time) => Value(null, from, to, time);

    public static LTDescr value(GameObject gameObject, float from, float to, float time) => Value(gameObject, from, to, time);

    static LTDescr Value(GameObject go, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(go, time, null, e => d.onUpdate?.Invoke(from + (to - from) * e, d.onUpdateParam));
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => Add(null, delayTime, null, null).setOnComplete(callback);

    public static void addListener(int eventId, Action<LTEvent> callback)
    {
        if (!listeners.TryGetValue(eventId, out var list)) listeners[eventId] = list = new List<Action<LTEvent>>();
        if (!list.Contains(callback)) list.Add(callback);
    }

    public static bool removeListener(int eventId, Action<LTEvent> callback)
    {
        return listeners.TryGetValue(eventId, out var list) && list.Remove(callback);
    }

    public static void dispatchEvent(int eventId, object data)
    {
        if (!listeners.TryGetValue(eventId, out var list)) return;
        foreach (var cb in list.ToArray())
            if (!(cb.Target is UnityEngine.Object o && o == null)) cb(new LTEvent(eventId, data));
    }
}
