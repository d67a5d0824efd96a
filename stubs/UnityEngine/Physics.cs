// Stand-in for the Unity engine (not rebuilt): plain physics: axis-aligned BoxColliders, Raycast, SphereCast, CheckSphere,
// OnCollisionEnter/Exit messages when two boxes begin or stop overlapping, and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
        internal bool Live => !destroyed && go.activeInHierarchy;
    }

    // An axis-aligned box: the transform's position plus center, both scaled by the lossy scale; rotation is ignored.
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override bool Box(out Vector3 min, out Vector3 max)
        {
            var s = transform.lossyScale;
            var c = transform.position + Vector3.Scale(center, s);
            var h = Vector3.Scale(size, s) / 2; h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            min = c - h; max = c + h;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Powerup", "Obstacle", "ChildObstacle", "NPCLayer" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<(Collider c, Vector3 min, Vector3 max)> Boxes(int mask)
        {
            foreach (var k in EngineHost.Components)
                if (k is Collider c && c.Live && (mask & (1 << c.gameObject.layer)) != 0 && c.Box(out var min, out var max)) yield return (c, min, max);
        }
        static float Dist(Vector3 p, Vector3 min, Vector3 max) => (p - Clamp(p, min, max)).magnitude;
        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
            => new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        // Entry and exit distances of a ray through a box (slab test); false when it misses.
        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t0, out float t1)
        {
            t0 = float.NegativeInfinity; t1 = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float a = (lo - oi) / di, b = (hi - oi) / di;
                t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
            }
            return t0 <= t1;
        }

        // Nearest box hit along the ray within maxDistance; boxes holding the origin are not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default; var d = direction.normalized; bool found = false;
            foreach (var (c, min, max) in Boxes(layerMask))
                if (Slab(origin, d, min, max, out var t0, out _) && t0 > 0 && t0 <= maxDistance && (!found || t0 < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t0 };
                }
            return found;
        }

        // A sphere swept along the ray: the nearest box it touches; boxes it already overlaps at the start are left out.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default; var d = direction.normalized; bool found = false;
            var r3 = new Vector3(radius, radius, radius);
            foreach (var (c, min, max) in Boxes(layerMask))
            {
                if (Dist(origin, min, max) <= radius || !Slab(origin, d, min - r3, max + r3, out var t0, out var t1) || t1 < 0) continue;
                // The distance to the box along the ray is convex: find its lowest point, then the first touch before it.
                float a = Math.Max(t0, 0), b = Math.Min(t1, maxDistance);
                if (a > b) continue;
                float lo = a, hi = b;
                for (int i = 0; i < 40; i++) { float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3; if (Dist(origin + d * m1, min, max) < Dist(origin + d * m2, min, max)) hi = m2; else lo = m1; }
                if (Dist(origin + d * lo, min, max) > radius + 1e-4f) continue;
                hi = lo; lo = a;
                if (Dist(origin + d * lo, min, max) > radius)
                    for (int i = 0; i < 40; i++) { float m = (lo + hi) / 2; if (Dist(origin + d * m, min, max) <= radius) hi = m; else lo = m; }
                else hi = lo;
                if (found && hi >= hitInfo.distance) continue;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = hi };
            }
            return found;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            foreach (var (_, min, max) in Boxes(layerMask)) if (Dist(position, min, max) <= radius) return true;
            return false;
        }

        internal static void HostReset() => contacts.Clear();

        // Once a frame: OnCollisionEnter/Exit to the scripts of both colliders' objects when their boxes begin/stop
        // overlapping. Two colliders of one object never touch.
        internal static void StepContacts()
        {
            var live = new List<(Collider c, Vector3 min, Vector3 max)>(Boxes(~0));
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var (a, amin, amax) = live[i]; var (b, bmin, bmax) = live[j];
                    if (amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z
                        && a.gameObject != b.gameObject) now.Add((a, b));
                }
            foreach (var p in now) if (!contacts.Contains(p)) Tell(p, "OnCollisionEnter");
            foreach (var p in contacts) if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) Tell(p, "OnCollisionExit");
            contacts = now;
        }
        static void Tell((Collider a, Collider b) p, string message)
        {
            EngineHost.SendMessage(p.a.gameObject, message, new Collision { collider = p.b });
            EngineHost.SendMessage(p.b.gameObject, message, new Collision { collider = p.a });
        }
    }
}
