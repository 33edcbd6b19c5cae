// Stand-in for Lean Touch 1.x (Lean.Touch.LeanFinger, LeanGesture): one finger's state, world positions through the stand-in camera.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public float Age;
        public bool Set, Down, Up, Tap, Swipe;
        public int TapCount;
        public bool IsOverGui, StartedOverGui;
        public Vector2 StartScreenPosition, LastScreenPosition, ScreenPosition;
        // (age, screen position) recorded on each frame the finger is held.
        public List<KeyValuePair<float, Vector2>> Snapshots = new List<KeyValuePair<float, Vector2>>();

        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;
        public Vector2 SwipeScreenDelta => ScreenPosition - StartScreenPosition;

        /// <summary>
        /// Interpolates over Snapshots as (age, position) pairs, where Lean Touch keeps
        /// LeanSnapshot objects; nothing in this class records them.
        /// </summary>
        public Vector2 GetSnapshotScreenPosition(float targetAge)
        {
            if (Snapshots.Count == 0) return ScreenPosition;
            if (targetAge <= Snapshots[0].Key) return Snapshots[0].Value;
            for (int i = 1; i < Snapshots.Count; i++)
            {
                var a = Snapshots[i - 1];
                var b = Snapshots[i];
                if (targetAge <= b.Key)
                    return Vector2.Lerp(a.Value, b.Value, b.Key > a.Key ? (targetAge - a.Key) / (b.Key - a.Key) : 1.0f);
            }
            return Snapshots[Snapshots.Count - 1].Value;
        }

        public Vector2 GetSnapshotScreenDelta(float deltaTime) => ScreenPosition - GetSnapshotScreenPosition(Age - deltaTime);

        public Vector3 GetWorldPosition(float distance, Camera camera = null)
        {
            if (LeanTouch.GetCamera(ref camera))
                return camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance));
            Debug.LogError("Failed to find camera. Either tag your cameras MainCamera, or set one in this component.");
            return default(Vector3);
        }
    }

    public static class LeanGesture
    {
        public static Vector3 GetWorldDelta(List<LeanFinger> fingers, float distance, Camera camera = null)
        {
            if (fingers == null || fingers.Count == 0 || !LeanTouch.GetCamera(ref camera)) return Vector3.zero;
            Vector2 last = Vector2.zero, now = Vector2.zero;
            foreach (var finger in fingers) { last += finger.LastScreenPosition; now += finger.ScreenPosition; }
            last /= fingers.Count;
            now /= fingers.Count;
            return camera.ScreenToWorldPoint(new Vector3(now.x, now.y, distance)) - camera.ScreenToWorldPoint(new Vector3(last.x, last.y, distance));
        }
    }
}
