// Stand-in for Unity (UnityEngine.Component, Behaviour, MonoBehaviour): components of a GameObject, enabled state, coroutines, Invoke; messages found by name per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live, started; // live: OnEnable called and no OnDisable since
        Msgs msgs;
        internal Msgs M => msgs ??= Msgs.For(GetType());

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (!awoken || destroyed || go.sceneData == null || !go.activeInHierarchy) return;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            routines.Add(c);
            Coroutines.all.Add(c);
            c.Run();
            return c;
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.ToArray()) if (c.routine == routine) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => Coroutines.invokes.Add((this, methodName, Time.t + time));

        public static void print(object message) => Debug.Log(message);
    }

    // The messages of a type, found once by name: public or private, declared on the type or a base class.
    internal sealed class Msgs
    {
        static readonly Dictionary<Type, Msgs> cache = new Dictionary<Type, Msgs>();
        static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();
        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
        public bool Ticks => Start != null || FixedUpdate != null || Update != null || LateUpdate != null;

        public static Msgs For(Type t)
        {
            if (cache.TryGetValue(t, out var m)) return m;
            m = new Msgs();
            foreach (var f in typeof(Msgs).GetFields())
                if (f.FieldType == typeof(MethodInfo)) f.SetValue(m, Find(t, f.Name, null, false));
            return cache[t] = m;
        }

        // A method taking no argument, or (if an argument is given) one that accepts it.
        public static MethodInfo Find(Type t, string name, object arg, bool hasArg = true)
        {
            if (!named.TryGetValue((t, name), out var ms))
            {
                var list = new List<MethodInfo>();
                for (var b = t; b != null && b != typeof(Component); b = b.BaseType)
                    foreach (var mi in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) list.Add(mi);
                named[(t, name)] = ms = list.ToArray();
            }
            MethodInfo none = null;
            foreach (var mi in ms)
            {
                var ps = mi.GetParameters();
                if (ps.Length == 0) { none ??= mi; continue; }
                if (hasArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return mi;
            }
            return none;
        }
    }
}
