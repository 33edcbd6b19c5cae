/*
 * Helpers that overwrite one world-position coordinate, or the local x and y scale, and keep the
 * other components.
 */
using UnityEngine;

// Set one coordinate of a transform's position or scale.
public static class TransformUtil {

    /// <summary>
    /// Same as setY, as a plain static call.
    /// </summary>
    public static void MoveY(Transform t, float y) {
        t.setY(y);
    }

    public static void setY(this Transform t, float y) {
        Vector3 p = t.position;
        p.y = y;
        t.position = p;
    }

    public static void setZ(this Transform t, float z) {
        Vector3 p = t.position;
        p.z = z;
        t.position = p;
    }

    public static void setScaleXY(Transform t, float x, float y) {
        t.localScale = new Vector3(x, y, t.localScale.z);
    }
}
