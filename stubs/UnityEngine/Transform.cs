// Stand-in for Unity (UnityEngine.Transform, RectTransform): parent/children, local values, world position/rotation/scale composed through the parents; RectTransform keeps plain stored values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentTransform == null ? lp : parentTransform.TransformPoint(lp);
            set => lp = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? lr : parentTransform.rotation * lr;
            set => lr = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTransform == null ? ls : Vector3.Scale(parentTransform.lossyScale, ls);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!p) p = null;
            for (var a = p; a != null; a = a.parentTransform)
                if (a == this) { Debug.LogError("Can't make a transform a child of itself or of its children"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            Link(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                ls = parentTransform == null ? ws : Div(ws, parentTransform.lossyScale);
            }
            if (p != null && go.sceneData != null && p.go.sceneData != null && p.go.sceneData != go.sceneData) Engine.SetScene(go, p.go.sceneData);
            Engine.ActiveChanged(go, was);
        }

        internal void Link(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        internal void CopyLocal(Transform t)
        {
            lp = t.lp; lr = t.lr; ls = t.ls;
            if (this is RectTransform a && t is RectTransform b) { a.anchorMin = b.anchorMin; a.anchorMax = b.anchorMax; a.pivot = b.pivot; a.sizeDelta = b.sizeDelta; }
        }

        // AddComponent<RectTransform>() on a plain object: the RectTransform takes the Transform's place.
        internal RectTransform BecomeRect()
        {
            var r = new RectTransform { go = go, awoken = awoken, live = live };
            r.CopyLocal(this);
            go.components[go.components.IndexOf(this)] = r;
            if (parentTransform != null) { parentTransform.children[parentTransform.children.IndexOf(this)] = r; r.parentTransform = parentTransform; }
            foreach (var c in children) { c.parentTransform = r; r.children.Add(c); }
            children.Clear();
            parentTransform = null;
            destroyed = true;
            return r;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        List<Transform> Siblings => parentTransform != null ? parentTransform.children : null;
        public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? Engine.RootIndex(go);
        /// <summary>
        /// On a root object this stub does nothing, unlike Unity, which reorders the scene's root
        /// objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(System.Math.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// Here anchoredPosition is simply localPosition's x and y; in Unity it is measured from
        /// the anchors' reference point, so the two differ once the anchors are away from the
        /// parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => lp; set => lp = new Vector3(value.x, value.y, lp.z); }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parentTransform is RectTransform p) { var ps = p.rect; size += new Vector2((anchorMax.x - anchorMin.x) * ps.width, (anchorMax.y - anchorMin.y) * ps.height); }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
