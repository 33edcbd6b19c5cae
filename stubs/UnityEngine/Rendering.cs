// Stand-in for Unity (UnityEngine rendering, audio, canvas, IMGUI, remote settings): placeholders that hold state and draw nothing; Camera maps screen <-> world orthographically.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        Material shared;
        public Material sharedMaterial { get => shared ??= new Material(); set => shared = value; }
        Material own;
        // the renderer's own copy of its material, made on first use; the shared one stays as it is
        public Material material => shared != null && ReferenceEquals(shared, own) ? own : (own = shared = new Material(sharedMaterial));
        protected virtual Vector2 LocalSize => Vector2.one;
        /// <summary>
        /// The box is centred on the transform and sized by LocalSize times the absolute lossy
        /// scale, ignoring rotation and the sprite's own size. Unity's world bounds enclose the
        /// rotated sprite.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var t = transform; Vector3 s = t.lossyScale;
                return new Bounds(t.position, new Vector3(Math.Abs(LocalSize.x * s.x), Math.Abs(LocalSize.y * s.y), 0f));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
        protected override Vector2 LocalSize => size;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
        public float time = 5f, widthMultiplier = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Material source) { foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public bool HasProperty(string n) => n == "_Color" || props.ContainsKey(n);
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : n == "_Color" ? Color.white : default;
        public void SetColor(string n, Color c) => props[n] = c;
        public void SetFloat(string n, float v) => props[n] = v;
    }

    public class Sprite : Object { }
    public class Texture : Object { }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int width, height, depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        float? fixedAspect;
        public float aspect { get => fixedAspect ?? (float)PixelWidth / PixelHeight; set => fixedAspect = value; }
        int PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public static Camera main
        {
            get
            {
                // Falls back to the first enabled camera on an active object when none is tagged
                // MainCamera, unlike Unity, where Camera.main gives null in that case.
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    first ??= c;
                }
                return first;
            }
        }

        // The camera looks along +z, unrotated; screen (0,0) is the bottom-left corner.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(c.x + (p.x / PixelWidth * 2f - 1f) * w, c.y + (p.y / PixelHeight * 2f - 1f) * h, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(((p.x - c.x) / w + 1f) * 0.5f * PixelWidth, ((p.y - c.y) / h + 1f) * 0.5f * PixelHeight, p.z - c.z);
        }
        public void Render() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        bool paused;
        public void Play() { isPlaying = true; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
        public void Stop() { isPlaying = false; paused = false; }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode;
        public float scaleFactor = 1f;
        public int sortingOrder;
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true, interactable = true;
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;
        public float GetAlpha() => alpha;
        public void SetAlpha(float a) => alpha = a;
    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public class GUISkin : ScriptableObject { }
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static GUISkin skin { get; set; }
        public static int depth { get; set; }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect r) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 p, params GUILayoutOption[] o) => p;
        public static void EndScrollView() { }
        public static void Label(string t, params GUILayoutOption[] o) { }
    }

    // Values are set by the host or a test (Values, then ForceUpdate to raise Completed); nothing is fetched.
    public static class RemoteSettings
    {
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public static event Action<bool, bool, int> Completed;
        static RemoteSettings() { Host.Resetting += () => { Values.Clear(); Completed = null; }; }
        public static void ForceUpdate() => Completed?.Invoke(true, true, 200);
        public static string[] GetKeys() => new List<string>(Values.Keys).ToArray();
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : defaultValue;
        public static bool GetBool(string key) => Values.TryGetValue(key, out var v) && Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        public static string GetString(string key) => Values.TryGetValue(key, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : "";
    }
}
