// Stand-in for Unity's physics (host stand-in, see README.md): raycasts against box and sphere
// colliders, trigger messages, and rigid bodies driven by forces. There is no gravity on bodies and
// no collision response: a body moves only by the forces added to it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }

        internal bool Active => !destroyed && enabled && gameObject.InScene && gameObject.activeInHierarchy;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.TryGetComponent<Rigidbody>(out var body)) return body;
                return null;
            }
        }

        /// <summary>Half size in local units; the collider is tested as this box around center.</summary>
        internal abstract Vector3 HalfSize { get; }
        internal virtual bool IsSphere => false;

        internal float WorldRadius
        {
            get { var s = transform.lossyScale; return HalfSize.x * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                if (IsSphere)
                {
                    var c = transform.TransformPoint(center);
                    var r = new Vector3(WorldRadius, WorldRadius, WorldRadius);
                    return (c - r, c + r);
                }
                var corners = (from x in new[] { -1, 1 } from y in new[] { -1, 1 } from z in new[] { -1, 1 }
                               select transform.TransformPoint(center + Vector3.Scale(HalfSize, new Vector3(x, y, z)))).ToArray();
                return (new Vector3(corners.Min(p => p.x), corners.Min(p => p.y), corners.Min(p => p.z)),
                        new Vector3(corners.Max(p => p.x), corners.Max(p => p.y), corners.Max(p => p.z)));
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            if (IsSphere)
            {
                var c = transform.TransformPoint(center);
                var d = position - c;
                return d.magnitude <= WorldRadius ? position : c + d.normalized * WorldRadius;
            }
            var local = transform.InverseTransformPoint(position) - center;
            var h = HalfSize;
            var clamped = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return transform.TransformPoint(clamped + center);
        }

        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            float distance;
            Vector3 normal;
            if (IsSphere)
            {
                var c = transform.TransformPoint(center);
                var r = WorldRadius;
                var oc = ray.origin - c;
                if (oc.sqrMagnitude <= r * r) return false;
                var b = Vector3.Dot(oc, ray.direction);
                var disc = b * b - (oc.sqrMagnitude - r * r);
                if (disc < 0) return false;
                distance = -b - Mathf.Sqrt(disc);
                if (distance < 0) return false;
                normal = (ray.GetPoint(distance) - c).normalized;
            }
            else
            {
                var o = transform.InverseTransformPoint(ray.origin) - center;
                var d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
                var h = HalfSize;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                var axis = -1;
                var sign = 0f;
                for (var i = 0; i < 3; i++)
                {
                    var oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                    var di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    var hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
                    if (Math.Abs(di) < 1e-9f)
                    {
                        if (oi < -hi || oi > hi) return false;
                        continue;
                    }
                    var t1 = (-hi - oi) / di;
                    var t2 = (hi - oi) / di;
                    var near = Math.Min(t1, t2);
                    if (near > tMin) { tMin = near; axis = i; sign = t1 < t2 ? -1 : 1; }
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                // A ray that starts inside the collider does not hit it, as in Unity.
                if (axis < 0 || tMin > tMax || tMin < 0) return false;
                var localNormal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
                var s = transform.lossyScale;
                normal = transform.rotation * new Vector3(localNormal.x / s.x, localNormal.y / s.y, localNormal.z / s.z).normalized;
                distance = (transform.TransformPoint(o + d * tMin + center) - ray.origin).magnitude;
            }
            if (distance > maxDistance) return false;
            hit = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 HalfSize => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector3 HalfSize => new Vector3(radius, radius, radius);
        internal override bool IsSphere => true;
    }

    /// <summary>Tested as its bounding box; raycasts and closest points treat it as that box.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Vector3 HalfSize => new Vector3(radius, height / 2, radius);
    }

    /// <summary>No mesh here: tested as a unit box.</summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        internal override Vector3 HalfSize => new Vector3(0.5f, 0.5f, 0.5f);
    }

    public class Rigidbody : Component
    {
        Vector3 force, torque;

        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        /// <summary>Radians per second about the world axes; the inertia is taken as mass on every axis.</summary>
        public Vector3 angularVelocity { get; set; }

        public void AddForceAtPosition(Vector3 addedForce, Vector3 position)
        {
            force += addedForce;
            torque += Vector3.Cross(position - transform.position, addedForce);
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += force / mass * dt;
                // There is no angular drag or speed limit here. A Unity body by default has
                // angular drag 0.05 and a maximum angular velocity of 7 radians per second.
                angularVelocity += torque / mass * dt;
                transform.position += velocity * dt;
                var w = angularVelocity;
                if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            }
            force = torque = Vector3.zero;
        }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        internal static void Clear()
        {
            touching.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            var hits = RaycastAll(new Ray(origin, direction), maxDistance);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        /// <summary>As Unity's, in no promised order: here the colliders' scene order, not by distance.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude == 0) return hits.ToArray();
            foreach (var collider in Scene.Live<Collider>().Where(c => c.Active))
                if (collider.Raycast(ray, maxDistance, out var hit)) hits.Add(hit);
            return hits.ToArray();
        }

        internal static void Step(float dt)
        {
            foreach (var body in Scene.Live<Rigidbody>()) body.Step(dt);
            foreach (var system in Scene.Live<ParticleSystem>()) system.Step(dt);
            Triggers();
        }

        static void Triggers()
        {
            var colliders = Scene.Live<Collider>().Where(c => c.Active).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    var bodyA = a.attachedRigidbody;
                    var bodyB = b.attachedRigidbody;
                    if ((bodyA is null && bodyB is null) || bodyA == bodyB) continue;
                    // Overlap is tested between world axis-aligned boxes around each collider.
                    // Spheres and rotated boxes therefore count as touching sooner than in Unity,
                    // which tests the actual shapes.
                    var (minA, maxA) = a.Bounds;
                    var (minB, maxB) = b.Bounds;
                    if (minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z)
                        now.Add((a, b));
                }
            }
            foreach (var pair in now) Notify(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.Active && p.Item2.Active).ToArray()) Notify(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            // Only the two colliders' own objects get the message. Unity also sends trigger
            // messages to the object of the attached Rigidbody when that Rigidbody sits on a
            // parent.
            pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
