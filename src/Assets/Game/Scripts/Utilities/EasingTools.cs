using UnityEngine;

// Vector helpers over EasingFunction.
public static class EasingTools
{
    // t from 0 (start) to 1 (end); each axis eased on its own
    public static Vector3 EaseVector(Vector3 start, Vector3 end, float t, EasingFunction.Ease ease)
    {
        EasingFunction.Function f = EasingFunction.GetEasingFunction(ease);
        return new Vector3(f(start.x, end.x, t), f(start.y, end.y, t), f(start.z, end.z, t));
    }
}
