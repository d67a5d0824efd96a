// Stand-in for the Unity engine (not rebuilt): Object, GameObject, Component, Behaviour, MonoBehaviour, coroutine yields, attributes.
#pragma warning disable CS0660, CS0661
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;
        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (Dead(a) && Dead(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        internal virtual Object CloneObject() => (Object)MemberwiseClone();

        public static GameObject Instantiate(GameObject original) => EngineHost.Clone(original, null);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
            => EngineHost.Clone(original, (position, rotation));
        public static void Destroy(GameObject obj) => EngineHost.DestroyLater(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool active = true, prefabRoot;
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this; comps.Add(tr);
            EngineHost.Register(this);
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }
        internal GameObject(bool raw) { }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        // False for prefabs and destroyed objects: they are not part of the running scene.
        public bool activeInHierarchy => active && !destroyed && !prefabRoot && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        internal bool IsPrefab { get { for (var t = tr; t != null; t = t.parent) if (t.gameObject.prefabRoot) return true; return false; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (!value) EngineHost.Deactivate(this);
            active = value;
            if (value) EngineHost.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) { if (type == typeof(RectTransform)) MakeRect(); return tr; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this; comps.Add(c);
            if (c is UI.Graphic || c is Canvas) MakeRect();
            EngineHost.Added(c);
            return c;
        }
        // Swaps the plain Transform for a RectTransform, keeping place and hierarchy.
        internal void MakeRect()
        {
            if (tr is RectTransform) return;
            var r = new RectTransform { go = this, parent_ = tr.parent_, children = tr.children, lp = tr.lp, lr = tr.lr, ls = tr.ls };
            if (tr.parent != null) tr.parent.children[tr.parent.children.IndexOf(tr)] = r;
            foreach (var c in tr.children) c.parent = r;
            comps[0] = tr = r;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            void Walk(GameObject g) { if (!g.active) return; foreach (var c in g.comps) if (c is T t) list.Add(t); foreach (var ch in g.tr.children) Walk(ch.gameObject); }
            Walk(this);
            return list.ToArray();
        }

        // The first active scene object of that name.
        public static GameObject Find(string name)
        {
            foreach (var g in EngineHost.Objects) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        internal virtual void HostAwake() { }
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        internal bool enableSent;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
        public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
    }

    public sealed class Coroutine { internal bool dead; }
    // Waits on scaled time.
    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
