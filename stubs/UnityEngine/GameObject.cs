// Stand-in for Unity (UnityEngine.GameObject): hierarchy through Transform, active state with Awake/OnEnable/OnDisable, tags, layers, components, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool self = true;
        internal SceneData sceneData; // null: an asset (prefab) or a clone being built; gets no messages

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { Engine.Register(this, Engine.active); }
        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            tr = (Transform)Attach(new Transform());
            sceneData = scene;
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is simply compared here, while Unity throws for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public bool activeSelf => self;
        public bool activeInHierarchy => self && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            Engine.ActiveChanged(this, was);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) tr = tr.BecomeRect();
                return tr;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.type != null && GetComponent(r.type) == null) AddComponent(r.type);
            var c = Attach((Component)Serial.New(type));
            if (sceneData != null && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Cast<T>(Collect(typeof(T), new List<Component>(), false, true));

        internal List<Component> Collect(Type type, List<Component> list, bool children, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
                foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            if (children)
                foreach (var ch in tr.children) ch.gameObject.Collect(type, list, true, includeInactive);
            return list;
        }
        internal static T[] Cast<T>(List<Component> list) { var a = new T[list.Count]; for (int i = 0; i < a.Length; i++) a[i] = (T)(object)list[i]; return a; }

        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = Collect(typeof(T), new List<Component>(), true, includeInactive); return l.Count > 0 ? (T)(object)l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Cast<T>(Collect(typeof(T), new List<Component>(), true, includeInactive));
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is Component c) return (T)(object)c;
            return default;
        }

        public static GameObject Find(string name)
        {
            string rest = null;
            if (name.Contains('/'))
            {
                name = name.TrimStart('/');
                int i = name.IndexOf('/');
                if (i >= 0) { rest = name.Substring(i + 1); name = name.Substring(0, i); }
            }
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || go.name != name || !go.activeInHierarchy) continue;
                if (rest == null) return go;
                var t = go.tr.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            if (activeInHierarchy)
                foreach (var c in components.ToArray())
                {
                    if (c.destroyed || !(c is MonoBehaviour)) continue;
                    MethodInfo m = Msgs.Find(c.GetType(), methodName, value);
                    if (m == null) continue;
                    found = true;
                    Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }
}
