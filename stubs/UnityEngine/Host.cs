// Stand-in for Unity (the player loop): Host is not a Unity name, it is the host's clock (Step = one frame, Reset = a clean engine); Time follows it. Engine keeps the scene's objects and sends the messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static event Action<float> Frame;
        public static event Action Resetting;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<string> SceneNames = new List<string>();
        internal static bool inStep;
        static double fixedAcc;

        public static void Step(float seconds = 1f / 60f)
        {
            inStep = true;
            try
            {
                Time.Advance(seconds);
                Engine.RunStarts();
                float dt = Time.deltaTime, fdt = Time.fixedDeltaTime;
                fixedAcc += dt;
                // Catch-up steps are not capped here; Unity limits how far one frame's fixed steps
                // can catch up through Time.maximumDeltaTime.
                while (fdt > 0 && fixedAcc + 1e-6 >= fdt)
                {
                    fixedAcc -= fdt;
                    Time.deltaTime = fdt;
                    // Time.time keeps the whole frame's advanced value during these ticks, whereas
                    // Unity reports the fixed step's own time inside FixedUpdate.
                    Engine.Tick(m => m.FixedUpdate);
                    Physics2D.Simulate(fdt);
                }
                Time.deltaTime = dt;
                Engine.Tick(m => m.Update);
                Coroutines.RunInvokes();
                SceneManager.TickAsync();
                Coroutines.Tick(false);
                if (Frame != null)
                    foreach (Action<float> f in Frame.GetInvocationList())
                        try { f(seconds); } catch (Exception e) { Debug.LogException(e); }
                Engine.Tick(m => m.LateUpdate);
                Coroutines.Tick(true);
                Engine.EndOfFrame();
            }
            finally { inStep = false; }
            SceneManager.RunPending();
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var go in Engine.objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            Engine.objects.Clear(); Engine.live.Clear(); Engine.destroyQueue.Clear();
            Coroutines.all.Clear(); Coroutines.invokes.Clear();
            Engine.active = new SceneData(""); Engine.ddol = new SceneData("DontDestroyOnLoad");
            fixedAcc = 0;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            Application.Reset();
            Random.InitState(0);
            Resetting?.Invoke();
        }
    }

    public static class Time
    {
        internal static double t, ut, levelLoad;
        static float scale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        /// <summary>
        /// Follows the stepped seconds here rather than the wall clock as in Unity, so it stands
        /// still between Step calls.
        /// </summary>
        public static float realtimeSinceStartup => (float)ut;
        public static float timeSinceLevelLoad => (float)(t - levelLoad);
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * scale;
            t += deltaTime;
            ut += seconds;
            frameCount++;
        }
        internal static void Reset() { t = ut = levelLoad = 0; scale = 1f; deltaTime = unscaledDeltaTime = 0; fixedDeltaTime = 0.02f; frameCount = 0; }
    }

    internal sealed class SceneData
    {
        public readonly string name;
        public readonly int index;
        public SceneData(string name) { this.name = name; index = Host.SceneNames.IndexOf(name); }
    }

    // The objects in the scenes, their messages and their end.
    internal static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<Component> live = new List<Component>(); // awoken components that have Start/Update/FixedUpdate/LateUpdate
        public static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        public static SceneData active = new SceneData(""), ddol = new SceneData("DontDestroyOnLoad");

        public static void Call(Component c, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, args);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        public static void Register(GameObject go, SceneData scene)
        {
            SetScene(go, scene);
            if (go.activeInHierarchy) Activate(go);
        }

        public static void SetScene(GameObject go, SceneData scene)
        {
            if (go.sceneData == null) objects.Add(go);
            go.sceneData = scene;
            foreach (var c in go.tr.children) SetScene(c.gameObject, scene);
        }

        public static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (var o in objects) { if (o == go) return i; if (o.tr.parent == null && o.sceneData == go.sceneData) i++; }
            return 0;
        }

        public static List<Object> FindAll(Type type)
        {
            var list = new List<Object>();
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                else foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // go's activeInHierarchy may have changed from `was`: wake or put to sleep the objects below it.
        public static void ActiveChanged(GameObject go, bool was)
        {
            if (go.sceneData == null || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (var ch in go.tr.children.ToArray())
                if (ch.gameObject.self) Activate(ch.gameObject);
        }

        public static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c.M.Ticks) live.Add(c);
                Call(c, c.M.Awake);
                if (c.destroyed || !c.go.activeInHierarchy) return;
            }
            if (!(c is Behaviour b) || b.on) Enable(c);
        }

        public static void Enable(Component c)
        {
            if (c.live) return;
            c.live = true;
            Call(c, c.M.OnEnable);
        }

        public static void Disable(Component c)
        {
            if (!c.live) return;
            c.live = false;
            Call(c, c.M.OnDisable);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var ch in go.tr.children.ToArray())
                if (ch.gameObject.self) Deactivate(ch.gameObject);
        }

        public static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var c in live.ToArray())
                {
                    if (c.started || !c.live || c.destroyed) continue;
                    c.started = any = true;
                    Call(c, c.M.Start);
                }
                if (!any) return;
            }
        }

        public static void Tick(Func<Msgs, MethodInfo> which)
        {
            foreach (var c in live.ToArray())
                if (c.started && c.live && !c.destroyed) Call(c, which(c.M));
        }

        public static void EndOfFrame()
        {
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                var (o, at) = destroyQueue[i];
                if (at > Time.t + 1e-6) continue;
                destroyQueue.RemoveAt(i--);
                DestroyNow(o);
            }
            live.RemoveAll(c => c.destroyed);
        }

        public static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                go.tr.parent?.children.Remove(go.tr);
                DestroyTree(go);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                End(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) End(c);
            foreach (var ch in go.tr.children.ToArray()) DestroyTree(ch.gameObject);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void End(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c.awoken) Call(c, c.M.OnDestroy);
            c.destroyed = true;
        }
    }
}
