// Stand-in for DOTween (DG.Tweening, with its UI module): tweens advanced on the stand-in engine's frames (Host.Frame), real easing, OnUpdate/OnComplete callbacks, Kill.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only five of DOTween's ease values exist here; any value other than Linear, OutBack and
    /// Flash, Unset included, gives OutQuad.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, OutBack, Flash }

    public class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onUpdate;

        internal UnityEngine.Object target;
        internal bool hasTarget, ignoreTimeScale, started, killed;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal float amplitude = 1.70158f, period;
        internal Action startup;
        internal Action<float> apply;

        // One frame; true when the tween is over (completed, killed, or its target destroyed: then dropped silently).
        internal bool Step()
        {
            if (killed || (hasTarget && target == null)) return true;
            Start();
            // Only DOVirtual.DelayedCall sets ignoreTimeScale here, because this stub has no
            // SetUpdate, so every other tween follows the time scale; DOTween lets SetUpdate(true)
            // change that.
            elapsed = Math.Min(elapsed + (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime), duration);
            apply?.Invoke(Eased(duration > 0f ? elapsed / duration : 1f));
            onUpdate?.Invoke();
            if (elapsed < duration) return false;
            killed = true;
            onComplete?.Invoke();
            return true;
        }

        void Start()
        {
            if (started) return;
            started = true;
            startup?.Invoke();
        }

        internal void DoKill(bool complete)
        {
            if (killed) return;
            if (complete)
            {
                Start();
                elapsed = duration;
                apply?.Invoke(Eased(1f));
                onUpdate?.Invoke();
                killed = true;
                onComplete?.Invoke();
            }
            killed = true;
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: t -= 1f; return t * t * ((amplitude + 1f) * t + amplitude) + 1f;
                case Ease.Flash: return Flash(t, amplitude, period);
                default: return EasingFunction.EaseOutQuad(0f, 1f, t);
            }
        }

        // DOTween's Flash ease (duration 1): `amplitude` flashes, each one weaker when period > 0.
        static float Flash(float time, float overshootOrAmplitude, float period)
        {
            int stepIndex = (int)MathF.Ceiling(time * overshootOrAmplitude);
            float stepDuration = 1f / overshootOrAmplitude;
            time -= stepDuration * (stepIndex - 1);
            float dir = stepIndex % 2 != 0 ? 1 : -1;
            if (dir < 0) time -= stepDuration;
            float res = time * dir / stepDuration;
            if (dir > 0 && (int)overshootOrAmplitude % 2 == 0) stepIndex++;
            else if (dir < 0 && (int)overshootOrAmplitude % 2 != 0) stepIndex++;
            float easedRes = 0f, finalDecimals = 0f;
            if (period > 0)
            {
                float finalTruncated = MathF.Truncate(overshootOrAmplitude);
                finalDecimals = overshootOrAmplitude - finalTruncated;
                if (finalTruncated % 2 > 0) finalDecimals = 1 - finalDecimals;
                finalDecimals = finalDecimals * stepIndex / overshootOrAmplitude;
                easedRes = res * (overshootOrAmplitude - stepIndex) / overshootOrAmplitude;
            }
            else if (period < 0)
            {
                period = -period;
                easedRes = res * stepIndex / overshootOrAmplitude;
            }
            res += (easedRes - res) * period + finalDecimals;
            return res > 1 ? 1 : res;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.Frame += _ => Update();
            Host.Resetting += tweens.Clear;
        }

        static void Update()
        {
            if (tweens.Count == 0) return;
            foreach (var t in tweens.ToArray())
            {
                bool over;
                try { over = t.Step(); } catch (Exception e) { over = t.killed; Debug.LogException(e); }
                if (over) tweens.Remove(t);
            }
        }

        internal static T Add<T>(T t, UnityEngine.Object target, float duration) where T : Tween
        {
            t.target = target;
            t.hasTarget = target is not null;
            t.duration = duration;
            tweens.Add(t);
            return t;
        }

        internal static Tweener Float(UnityEngine.Object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            float from = 0f;
            var t = Add(new Tweener(), target, duration);
            t.startup = () => from = get();
            t.apply = e => set(from + (endValue - from) * e);
            return t;
        }

        /// <summary>
        /// Matches tweens only by reference to their target. DOTween's Kill also matches ids given
        /// with SetId, which this stub lacks, so a delayed call, having no target, can only be
        /// killed through its own Kill.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (!t.killed && ReferenceEquals(t.target, targetOrId)) { t.DoKill(complete); n++; }
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = DOTween.Add(new Tween(), null, delay);
            t.ignoreTimeScale = ignoreTimeScale;
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.amplitude = 1.70158f;
            t.period = 0f;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.amplitude = amplitude;
            t.period = period;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.DoKill(complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic t, Color endValue, float duration)
        {
            Color from = default;
            var tw = DOTween.Add(new Tweener(), t, duration);
            tw.startup = () => from = t.color;
            tw.apply = e => t.color = new Color(from.r + (endValue.r - from.r) * e, from.g + (endValue.g - from.g) * e, from.b + (endValue.b - from.b) * e, from.a + (endValue.a - from.a) * e);
            return tw;
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(target, () => target.horizontalNormalizedPosition,
                v => target.horizontalNormalizedPosition = snapping ? MathF.Round(v) : v, endValue, duration);
        }
    }
}
