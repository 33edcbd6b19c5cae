// Stand-in for EasingFunction (the public-domain easing script the game includes): the curves as f(start, end, value), value 0..1.
using System;

public static class EasingFunction
{
    /// <summary>
    /// Holds eight values of the real script's much longer enum. GetEasingFunction hands out only
    /// these curves, so the other curves here, such as EaseOutQuad or EaseOutBounce, are reached by
    /// direct call only.
    /// </summary>
    public enum Ease { EaseInOutQuad, EaseInSine, EaseOutSine, EaseInOutSine, EaseInBack, EaseOutBack, EaseInOutBack, Linear }

    public delegate float Function(float s, float e, float v);

    const float PI = MathF.PI, BackS = 1.70158f;

    public static float Linear(float start, float end, float value)
    {
        return start + (end - start) * Math.Clamp(value, 0f, 1f);
    }

    public static float EaseOutQuad(float start, float end, float value)
    {
        end -= start;
        return -end * value * (value - 2) + start;
    }

    public static float EaseInOutQuad(float start, float end, float value)
    {
        value /= .5f;
        end -= start;
        if (value < 1) return end * 0.5f * value * value + start;
        value--;
        return -end * 0.5f * (value * (value - 2) - 1) + start;
    }

    public static float EaseInCubic(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value + start;
    }

    public static float EaseOutCubic(float start, float end, float value)
    {
        value--;
        end -= start;
        return end * (value * value * value + 1) + start;
    }

    public static float EaseOutQuart(float start, float end, float value)
    {
        value--;
        end -= start;
        return -end * (value * value * value * value - 1) + start;
    }

    public static float EaseOutQuint(float start, float end, float value)
    {
        value--;
        end -= start;
        return end * (value * value * value * value * value + 1) + start;
    }

    public static float EaseInOutQuint(float start, float end, float value)
    {
        value /= .5f;
        end -= start;
        if (value < 1) return end * 0.5f * value * value * value * value * value + start;
        value -= 2;
        return end * 0.5f * (value * value * value * value * value + 2) + start;
    }

    public static float EaseInSine(float start, float end, float value)
    {
        end -= start;
        return -end * MathF.Cos(value * (PI * 0.5f)) + end + start;
    }

    public static float EaseOutSine(float start, float end, float value)
    {
        end -= start;
        return end * MathF.Sin(value * (PI * 0.5f)) + start;
    }

    public static float EaseInOutSine(float start, float end, float value)
    {
        end -= start;
        return -end * 0.5f * (MathF.Cos(PI * value) - 1) + start;
    }

    public static float EaseOutBounce(float start, float end, float value)
    {
        end -= start;
        if (value < (1 / 2.75f)) return end * (7.5625f * value * value) + start;
        if (value < (2 / 2.75f)) { value -= (1.5f / 2.75f); return end * (7.5625f * value * value + .75f) + start; }
        if (value < (2.5f / 2.75f)) { value -= (2.25f / 2.75f); return end * (7.5625f * value * value + .9375f) + start; }
        value -= (2.625f / 2.75f);
        return end * (7.5625f * value * value + .984375f) + start;
    }

    public static float EaseInBack(float start, float end, float value)
    {
        end -= start;
        return end * value * value * ((BackS + 1) * value - BackS) + start;
    }

    public static float EaseOutBack(float start, float end, float value)
    {
        end -= start;
        value -= 1;
        return end * (value * value * ((BackS + 1) * value + BackS) + 1) + start;
    }

    public static float EaseInOutBack(float start, float end, float value)
    {
        float s = BackS * 1.525f;
        end -= start;
        value /= .5f;
        if (value < 1) return end * 0.5f * (value * value * ((s + 1) * value - s)) + start;
        value -= 2;
        return end * 0.5f * (value * value * ((s + 1) * value + s) + 2) + start;
    }

    public static Function GetEasingFunction(Ease easingFunction)
    {
        switch (easingFunction)
        {
            case Ease.EaseInOutQuad: return EaseInOutQuad;
            case Ease.EaseInSine: return EaseInSine;
            case Ease.EaseOutSine: return EaseOutSine;
            case Ease.EaseInOutSine: return EaseInOutSine;
            case Ease.EaseInBack: return EaseInBack;
            case Ease.EaseOutBack: return EaseOutBack;
            case Ease.EaseInOutBack: return EaseInOutBack;
            default: return Linear;
        }
    }
}
