// Stand-in for Lean Touch 1.x (Lean.Touch.LeanTouch): fingers the host puts down, moves and lifts, processed on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch : MonoBehaviour
    {
        public static List<LeanTouch> Instances = new List<LeanTouch>();
        public static LeanTouch Instance => Instances.Count > 0 ? Instances[0] : null;

        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerSet;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;
        public static event Action<LeanFinger> OnFingerSwipe;

        // Project modification of the plugin: set while a level item is using the finger.
        public static bool LevelItemUse;

        public const float DefaultTapThreshold = 0.2f;
        public const float DefaultSwipeThreshold = 50.0f;
        public float TapThreshold = DefaultTapThreshold;
        public float SwipeThreshold = DefaultSwipeThreshold;

        static float CurrentTapThreshold => Instance != null ? Instance.TapThreshold : DefaultTapThreshold;
        static float CurrentSwipeThreshold => Instance != null ? Instance.SwipeThreshold : DefaultSwipeThreshold;

        static readonly List<LeanFinger> filteredFingers = new List<LeanFinger>();

        protected virtual void OnEnable() { Instances.Add(this); }
        protected virtual void OnDisable() { Instances.Remove(this); }

        public static List<LeanFinger> GetFingers(bool ignoreGuiFingers = false, int requiredFingerCount = 0)
        {
            filteredFingers.Clear();
            foreach (var finger in Fingers)
                if (!ignoreGuiFingers || !finger.StartedOverGui)
                    filteredFingers.Add(finger);
            if (requiredFingerCount > 0 && filteredFingers.Count != requiredFingerCount)
                filteredFingers.Clear();
            return filteredFingers;
        }

        public static bool GetCamera(ref Camera camera, GameObject gameObject = null)
        {
            if (camera == null)
            {
                if (gameObject != null) camera = gameObject.GetComponent<Camera>();
                if (camera == null) camera = Camera.main;
            }
            return camera != null;
        }

        public static float GetDampenFactor(float dampening, float deltaTime)
        {
            if (dampening < 0.0f) return 1.0f;
            return 1.0f - Mathf.Exp(-dampening * deltaTime);
        }

        #region Host-facing simulation (not Lean API)

        enum Kind { Down, Move, Up }
        struct Command { public Kind Kind; public int Index; public Vector2 Position; public bool OverGui; }

        // Each entry is what happens on one coming frame; commands for the same finger go to successive frames.
        static readonly List<List<Command>> pending = new List<List<Command>>();

        static LeanTouch()
        {
            Host.Frame += ProcessFrame;
            Host.Resetting += () =>
            {
                Fingers.Clear(); pending.Clear(); Instances.Clear(); LevelItemUse = false;
                OnFingerDown = null; OnFingerSet = null; OnFingerUp = null; OnFingerTap = null; OnFingerSwipe = null;
            };
        }

        static void Enqueue(Command command)
        {
            int slot = 0;
            for (int i = pending.Count - 1; i >= 0 && slot == 0; i--)
                if (pending[i].Exists(c => c.Index == command.Index)) slot = i + 1;
            while (pending.Count <= slot) pending.Add(new List<Command>());
            pending[slot].Add(command);
        }

        public static void SimulateDown(int index, Vector2 screenPosition, bool overGui = false) =>
            Enqueue(new Command { Kind = Kind.Down, Index = index, Position = screenPosition, OverGui = overGui });

        public static void SimulateMove(int index, Vector2 screenPosition) =>
            Enqueue(new Command { Kind = Kind.Move, Index = index, Position = screenPosition });

        public static void SimulateUp(int index) => Enqueue(new Command { Kind = Kind.Up, Index = index });

        // Down on the next frame, up on the one after: raises OnFingerDown/Set, then OnFingerUp and OnFingerTap. Returns the finger index used.
        public static int SimulateTap(Vector2 screenPosition, bool overGui = false)
        {
            int index = 0;
            while (Fingers.Exists(f => f.Index == index) || pending.Exists(b => b.Exists(c => c.Index == index))) index++;
            SimulateDown(index, screenPosition, overGui);
            SimulateUp(index);
            return index;
        }

        // Screen point (pixels) of a world point through Camera.main, for the host.
        public static Vector2 WorldToScreen(Vector3 worldPosition)
        {
            var camera = Camera.main;
            return camera != null ? (Vector2)camera.WorldToScreenPoint(worldPosition) : Vector2.zero;
        }

        public static void SimulateTapAtWorld(Vector3 worldPosition) => SimulateTap(WorldToScreen(worldPosition));

        /// <summary>
        /// Runs on every host frame even when no LeanTouch component is enabled, and takes fingers
        /// only from the Simulate calls; the real LeanTouch updates in its own Update, reading
        /// Unity's touch and mouse input.
        /// </summary>
        static void ProcessFrame(float unscaledDeltaTime)
        {
            Fingers.RemoveAll(f => f.Up);
            foreach (var finger in Fingers)
            {
                finger.Age += unscaledDeltaTime;
                finger.LastScreenPosition = finger.ScreenPosition;
                finger.Down = finger.Tap = finger.Swipe = false;
            }
            if (pending.Count > 0)
            {
                var batch = pending[0];
                pending.RemoveAt(0);
                foreach (var command in batch) Apply(command);
            }
            var current = new List<LeanFinger>(Fingers);
            foreach (var finger in current)
                if (finger.Set) finger.Snapshots.Add(new KeyValuePair<float, Vector2>(finger.Age, finger.ScreenPosition));
            foreach (var finger in current)
            {
                if (finger.Down) OnFingerDown?.Invoke(finger);
                if (finger.Set) OnFingerSet?.Invoke(finger);
                if (finger.Up) OnFingerUp?.Invoke(finger);
                if (finger.Tap) OnFingerTap?.Invoke(finger);
                if (finger.Swipe) OnFingerSwipe?.Invoke(finger);
            }
        }

        static void Apply(Command command)
        {
            var finger = Fingers.Find(f => f.Index == command.Index && !f.Up);
            switch (command.Kind)
            {
                case Kind.Down:
                    if (finger != null) return;
                    finger = new LeanFinger { Index = command.Index, Down = true, Set = true, IsOverGui = command.OverGui, StartedOverGui = command.OverGui };
                    finger.StartScreenPosition = finger.LastScreenPosition = finger.ScreenPosition = command.Position;
                    Fingers.Add(finger);
                    break;
                case Kind.Move:
                    if (finger != null) finger.ScreenPosition = command.Position;
                    break;
                case Kind.Up:
                    if (finger == null) return;
                    finger.Set = false;
                    finger.Up = true;
                    bool quick = finger.Age <= CurrentTapThreshold;
                    bool far = finger.SwipeScreenDelta.magnitude >= CurrentSwipeThreshold;
                    finger.Tap = quick && !far;
                    finger.Swipe = quick && far;
                    // Each down makes a new finger object, so TapCount is 1 on every tap here; the
                    // real Lean Touch revives a finger lifted moments before, so a quick second
                    // tap counts 2.
                    if (finger.Tap) finger.TapCount++;
                    break;
            }
        }

        #endregion
    }
}
