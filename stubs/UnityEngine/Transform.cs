// Stand-in for the Unity engine (not rebuilt): Transform hierarchy, RectTransform, RectTransformUtility, Space.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parent_;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        public Transform parent { get => parent_; set => SetParent(value, true); }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parent_ == null ? lp : parent_.TransformPoint(lp);
            set => lp = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent_ == null ? lr : parent_.rotation * lr;
            set => lr = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parent_ == null ? ls : Vector3.Scale(parent_.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            p = lp + lr * Vector3.Scale(ls, p);
            return parent_ == null ? p : parent_.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent_ != null) p = parent_.InverseTransformPoint(p);
            p = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children are searched, by exact name. Unity's Transform.Find also accepts a
        /// path such as "a/b" and walks down it.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.name == n);
        /// <summary>
        /// A root object gives 0 here. Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parent_ == null ? 0 : parent_.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // Unity reorders root objects within the scene. This stub ignores the call for an
            // object without a parent.
            if (parent_ == null) return;
            var l = parent_.children; l.Remove(this);
            l.Insert(Mathf.Clamp(index, 0, l.Count), this);
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parent_) if (t == p) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parent_)) return;
            Vector3 wp = position, wl = lossyScale; Quaternion wr = rotation;
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var pl = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wl.x, pl.x), Div(wl.y, pl.y), Div(wl.z, pl.z));
            }
            EngineHost.Wake(gameObject);
        }

        public void Translate(Vector3 v, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? v : rotation * v;
        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    // UI transform: anchoredPosition is the local x/y (anchors and pivot centred), rect comes from sizeDelta.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        // Screen pixels (origin bottom left) to the rect's local space; the canvas centre is the screen centre.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true. Unity maps through the camera
            // for canvases that are not screen-space overlay, and returns false when the screen
            // ray misses the rect's plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0));
            return true;
        }
    }
}
