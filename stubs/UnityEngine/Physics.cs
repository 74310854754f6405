// Stand-in for UnityEngine's physics (Unity engine): Collider/BoxCollider boxes, Rigidbody as a marker, Ray, RaycastHit,
// Physics.Raycast against collider boxes, and OnTriggerEnter/OnTriggerExit when a moved collider enters or leaves
// another's box (one of the two a trigger, one with a Rigidbody, as Unity asks; sent to the collider's object and its
// rigidbody's), checked once a frame after the updates.
// No forces or gravity are simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An axis-aligned world box.</summary>
    internal struct Box
    {
        public Vector3 min, max;
        public Vector3 center => (min + max) / 2f;
        /// <summary>Overlap with some depth on every axis: boxes that only touch do not count.</summary>
        public bool Overlaps(Box b, float e = 1e-3f) => min.x < b.max.x - e && max.x > b.min.x + e && min.y < b.max.y - e && max.y > b.min.y + e && min.z < b.max.z - e && max.z > b.min.z + e;
    }

    public struct Ray
    {
        internal Vector3 _origin, _direction;
        public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }
        internal override bool IsOn => enabled;

        /// <summary>World box: the local box's corners through the transform (a rotation widens it to the enclosing box).</summary>
        internal Box WorldBox()
        {
            LocalBox(out var c, out var s);
            var box = new Box { min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue };
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
                box.min = Vector3.Min(box.min, p); box.max = Vector3.Max(box.max, p);
            }
            return box;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
        static Dictionary<Collider, Vector3> s_last = new Dictionary<Collider, Vector3>();

        static Collider[] Active() => Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.Alive.OfType<Collider>()).Where(c => c.enabled).ToArray();

        /// <summary>The nearest collider box (triggers too) that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Active())
                if (Hit(ray, c.WorldBox(), out float d) && d <= best) { best = d; hitInfo = new RaycastHit { collider = c, point = ray._origin + ray._direction * d }; }
            return hitInfo.collider != null;
        }

        /// <summary>Slab test: distance along the ray to where it enters the box.</summary>
        static bool Hit(Ray r, Box b, out float t)
        {
            float near = 0, far = float.PositiveInfinity; t = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = r._origin[i], d = r._direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            t = near;
            return true;
        }

        /// <summary>Sends trigger messages for pairs where a collider has moved since the last check.</summary>
        internal static void Step()
        {
            var cols = Active();
            var boxes = cols.Select(c => c.WorldBox()).ToArray();
            var bodies = cols.Select(c => c.GetComponentInParent<Rigidbody>()).ToArray();
            var moved = new bool[cols.Length];
            var now = new Dictionary<Collider, Vector3>();
            for (int i = 0; i < cols.Length; i++)
            {
                now[cols[i]] = boxes[i].center;
                moved[i] = s_last.TryGetValue(cols[i], out var old) && old != boxes[i].center;
            }
            s_last = now;
            s_touching.RemoveWhere(p => !now.ContainsKey(p.Item1) || !now.ContainsKey(p.Item2));
            var events = new List<(string, Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    if (!moved[i] && !moved[j] || !cols[i].isTrigger && !cols[j].isTrigger) continue;
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
                    bool overlap = boxes[i].Overlaps(boxes[j]);
                    if (overlap && s_touching.Add((cols[i], cols[j]))) events.Add(("OnTriggerEnter", cols[i], cols[j]));
                    else if (!overlap && s_touching.Remove((cols[i], cols[j]))) events.Add(("OnTriggerExit", cols[i], cols[j]));
                }
            foreach (var (msg, a, b) in events)
            {
                Deliver(msg, a, b);
                Deliver(msg, b, a);
            }
        }

        /// <summary>To the collider's object and, if another, its rigidbody's object.</summary>
        static void Deliver(string msg, Collider to, Collider other)
        {
            if (!to || !other) return;
            var body = to.GetComponentInParent<Rigidbody>();
            foreach (var go in body != null && body.gameObject != to.gameObject ? new[] { to.gameObject, body.gameObject } : new[] { to.gameObject })
                foreach (var c in go.GetComponents<MonoBehaviour>()) if (!c._destroyed) Engine.Send(c, msg, other);
        }

        internal static void Reset() { s_touching.Clear(); s_last.Clear(); }
    }
}
