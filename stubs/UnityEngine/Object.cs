// Stand-in for Unity (UnityEngine.Object): Unity's null rules, Instantiate (clones a hierarchy, references inside it point at the copies), Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        internal bool destroyed;
        string objName = "";

        public string name
        {
            get => this is Component c ? c.gameObject?.objName : objName;
            set { if (this is Component c) c.gameObject.objName = value; else objName = value ?? ""; }
        }

        public int GetInstanceID() => id;
        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => id;

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static Object Instantiate(Object original) => Clone(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, position, rotation);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                GameObject copy = CloneTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var kv in map)
                    if (kv.Key is Component c && !(c is Transform)) Serial.CopyFields(c, kv.Value, map);
                if (parent) copy.transform.SetParent(parent, false);
                if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
                Engine.Register(copy, parent ? parent.gameObject.sceneData : Engine.active);
                return map[original];
            }
            var o = (Object)Serial.New(original.GetType());
            Serial.CopyFields(original, o, null);
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, null) { tag = src.tag, layer = src.layer };
            go.self = src.self;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                Component n;
                if (c is Transform t)
                {
                    n = t is RectTransform ? go.AddComponent(typeof(RectTransform)) : go.transform;
                    ((Transform)n).CopyLocal(t);
                }
                else
                {
                    n = go.Attach((Component)Serial.New(c.GetType()));
                    if (c is Behaviour b) ((Behaviour)n).on = b.on;
                }
                map[c] = n;
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map).transform.Link(go.transform);
            return go;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.destroyQueue.Add((obj, Time.t + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // On a child object this stub hands the child's whole root hierarchy to the kept
            // scene, while Unity applies DontDestroyOnLoad only to root GameObjects, or components
            // on them, and warns and ignores the call otherwise.
            if (go && go.sceneData != null) Engine.SetScene(go.transform.root.gameObject, Engine.ddol);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Engine.FindAll(type)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray();
    }
}
