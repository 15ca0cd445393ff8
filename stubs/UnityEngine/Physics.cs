// Stand-in for the Unity engine: box colliders, Physics.Raycast and OverlapSphere
// against the enabled colliders of active objects, and the overlap test behind OnCollisionEnter.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal virtual Vector3 Center { get { return Vector3.zero; } }
        internal virtual Vector3 Size { get { return Vector3.one; } }
        internal bool Live { get { return m_Enabled && go.IsLive && go.activeInHierarchy; } }

        /// <summary>The world corners of the box.</summary>
        internal Vector3[] Corners()
        {
            var h = Size / 2f;
            var list = new Vector3[8];
            for (int i = 0; i < 8; i++)
                list[i] = transform.TransformPoint(Center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
            return list;
        }

        internal Vector3[] Axes() { return new[] { transform.right, transform.up, transform.forward }; }

        /// <summary>Distance along a world ray to this box, or -1 when the ray misses it.</summary>
        internal float RayDistance(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(origin) - Center;
            Vector3 d = transform.InverseTransformPoint(origin + direction) - Center - o;
            Vector3 h = Size / 2f;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12) { if (o[i] < -h[i] || o[i] > h[i]) { normal = Vector3.zero; return -1; } continue; }
                double t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
            }
            normal = Vector3.zero;
            // A ray that starts inside the box does not hit it, as in the engine.
            if (tmin < 0 || tmax < tmin) return -1;
            var local = new Vector3(); local[axis] = d[axis] > 0 ? -1 : 1;
            normal = transform.TransformDirection(local).normalized;
            return (float)tmin;
        }

        internal Vector3 ClosestPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p) - Center;
            var h = Size / 2f;
            var c = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return transform.TransformPoint(c + Center);
        }

        internal bool Overlaps(Collider other)
        {
            Vector3[] a = Corners(), b = other.Corners();
            var axes = new List<Vector3>(Axes());
            axes.AddRange(other.Axes());
            foreach (var x in Axes()) foreach (var y in other.Axes()) axes.Add(Vector3.Cross(x, y));
            foreach (var axis in axes)
            {
                if (axis.sqrMagnitude < 1e-8f) continue;
                float amin = a.Min(p => Vector3.Dot(p, axis)), amax = a.Max(p => Vector3.Dot(p, axis));
                float bmin = b.Min(p => Vector3.Dot(p, axis)), bmax = b.Max(p => Vector3.Dot(p, axis));
                if (amax < bmin || bmax < amin) return false;
            }
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center { get { return center; } }
        internal override Vector3 Size { get { return size; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            // Trigger colliders are always left out here, so Raycast never hits them. In Unity,
            // raycasts hit triggers by default, because Physics.queriesHitTriggers starts as true.
            return Engine.LiveObjects().SelectMany(g => g.components).OfType<Collider>()
                .Where(c => c.Live && !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            var dir = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                float d = c.RayDistance(origin, dir, out Vector3 normal);
                if (d < 0 || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = normal };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Engine.LiveObjects().SelectMany(g => g.components).OfType<Collider>()
                .Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }
    }
}
