// Stand-in for Unity (UnityEngine.Resources, TextAsset, ScriptableObject): assets read from Resources/ in the build output: <path>.prefab.json (a prefab GameObject), <path>.asset.json (a ScriptableObject), .txt/.json/.bytes (a TextAsset); cached per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Serial.New(typeof(T));
    }

    /// <summary>
    /// Files ending in .bytes are read as text, and this stub has no bytes property, unlike Unity's
    /// TextAsset, which has one.
    /// </summary>
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) => this.text = text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (cache.TryGetValue(path, out var o) && o) return o;
            string file = Path.Combine(Root, path);
            if (File.Exists(file + ".prefab.json")) o = Prefab(file + ".prefab.json");
            else if (File.Exists(file + ".asset.json")) o = Asset(file + ".asset.json");
            else foreach (var ext in new[] { ".txt", ".json", ".bytes" })
                    if (File.Exists(file + ext)) { o = new TextAsset(File.ReadAllText(file + ext)); break; }
            if (o == null) return null;
            o.name = Path.GetFileName(path);
            return cache[path] = o;
        }

        /// <summary>
        /// The first file found in extension order is loaded and then cast, so a path holding both
        /// a prefab and a text file gives null for TextAsset in this stub; Unity instead returns
        /// the asset of the type asked for.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(Root, path.Trim('/', '\\'));
            if (!Directory.Exists(dir)) return list.ToArray();
            var seen = new HashSet<string>();
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                foreach (var ext in new[] { ".prefab.json", ".asset.json", ".txt", ".json", ".bytes" })
                    if (rel.EndsWith(ext)) { rel = rel.Substring(0, rel.Length - ext.Length); break; }
                if (seen.Add(rel) && Load(rel) is T t) list.Add(t);
            }
            return list.ToArray();
        }

        internal static void Reset() => cache.Clear();

        static Object Asset(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var e = doc.RootElement;
            var type = Serial.FindType(e.GetProperty("type").GetString());
            if (type == null) { Debug.LogError($"{file}: unknown type"); return null; }
            var so = (Object)Serial.New(type);
            if (e.TryGetProperty("fields", out var fields)) Serial.SetFields(so, fields, null);
            return so;
        }

        // { "name", "active", "tag", "layer", "position", "rotation" (euler), "scale", "components": [{ "type", "enabled", "fields" }], "children": [...] }; an event field: { "persistentCalls": [{ "target": "@path", "method", "argument" }] }
        static GameObject Prefab(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var pending = new List<(Component, JsonElement)>();
            var root = Node(doc.RootElement, null, pending);
            foreach (var (c, fields) in pending) Serial.SetFields(c, fields, root);
            return root;
        }

        static GameObject Node(JsonElement e, Transform parent, List<(Component, JsonElement)> pending)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", null);
            if (e.TryGetProperty("active", out var a)) go.self = a.GetBoolean();
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("components", out var comps))
                foreach (var ce in comps.EnumerateArray())
                {
                    string tn = ce.GetProperty("type").GetString();
                    var type = Serial.FindType(tn);
                    if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError($"Prefab {go.name}: unknown component type '{tn}'"); continue; }
                    var c = go.GetComponent(type) is Transform t && type.IsInstanceOfType(t) ? t : go.AddComponent(type);
                    if (ce.TryGetProperty("enabled", out var en) && c is Behaviour b) b.on = en.GetBoolean();
                    if (ce.TryGetProperty("fields", out var f)) pending.Add((c, f));
                }
            var tr = go.transform;
            if (e.TryGetProperty("position", out var p)) tr.lp = Vec(p);
            if (e.TryGetProperty("rotation", out var r)) tr.lr = Quaternion.Euler(Vec(r));
            if (e.TryGetProperty("scale", out var s)) tr.ls = Vec(s);
            if (parent != null) tr.Link(parent);
            if (e.TryGetProperty("children", out var ch))
                foreach (var ce in ch.EnumerateArray()) Node(ce, tr, pending);
            return go;
        }

        static Vector3 Vec(JsonElement a)
        {
            var v = new float[3];
            int i = 0;
            foreach (var x in a.EnumerateArray()) if (i < 3) v[i++] = x.GetSingle();
            return new Vector3(v[0], v[1], v[2]);
        }
    }
}
