// Stand-in for the Unity engine (UnityEngine): plain physics. Axis-aligned box and sphere colliders,
// rigidbodies that fall and stop on touching a solid collider, raycasts, trigger and collision events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public enum CollisionDetectionMode { Discrete, Continuous }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        /// <summary>
        /// Every collider is an axis-aligned box around transform.position plus center, ignoring
        /// the transform's rotation and scale, unlike Unity, which rotates and scales colliders
        /// with their transform.
        /// </summary>
        internal abstract Vector3 Extents { get; }
        internal Vector3 Min(Vector3 at) => at + center - Extents;
        internal Vector3 Max(Vector3 at) => at + center + Extents;
        internal bool Live => enabled && !destroyed && gameObject.InScene && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Extents => size / 2;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// A sphere is tested as the cube around it, so a ray or body can hit a corner that Unity,
        /// which tests the true sphere, would miss.
        /// </summary>
        internal override Vector3 Extents => Vector3.one * radius;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;

        /// <summary>A force on a body of mass 1 over one physics step of Time.deltaTime.</summary>
        public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders() => Scene.Objects().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);

        /// <summary>Nearest solid collider on the mask; one that holds the ray's origin is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            // Triggers are skipped here, while Unity by default also hits trigger colliders.
            foreach (Collider c in Colliders().Where(c => !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float? t = Enter(ray, c.Min(c.transform.position), c.Max(c.transform.position));
                if (t.HasValue && t.Value <= best)
                {
                    best = t.Value;
                    hitInfo = new RaycastHit { collider = c, distance = t.Value, point = ray.origin + ray.direction * t.Value };
                }
            }
            return hitInfo.collider != null;
        }

        static float? Enter(Ray ray, Vector3 min, Vector3 max)
        {
            double near = double.NegativeInfinity, far = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9)
                {
                    if (o < min[i] || o > max[i]) return null;
                    continue;
                }
                double t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > far || near < 0 ? (float?)null : (float)near;
        }

        static bool Overlap(Collider a, Vector3 atA, Collider b)
        {
            Vector3 amin = a.Min(atA), amax = a.Max(atA), bmin = b.Min(b.transform.position), bmax = b.Max(b.transform.position);
            for (int i = 0; i < 3; i++)
                if (amax[i] <= bmin[i] || bmax[i] <= amin[i]) return false;
            return true;
        }

        static bool Related(Component a, Component b)
        {
            for (Transform t = a.transform; t != null; t = t.parent) if (t == b.transform) return true;
            for (Transform t = b.transform; t != null; t = t.parent) if (t == a.transform) return true;
            return false;
        }

        static (Collider, Collider) Pair(Collider a, Collider b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);

        /// <summary>One physics step: agents walk, bodies fall and stop on solid colliders, then the
        /// trigger and collision messages.</summary>
        internal static void Step()
        {
            UnityEngine.AI.NavMeshAgent.StepAll();
            List<Collider> all = Colliders().ToList();
            var touching = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in Scene.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * Time.deltaTime;
                Vector3 next = body.transform.position + body.velocity * Time.deltaTime;
                var hits = (from own in body.gameObject.components.OfType<Collider>().Where(c => c.Live && !c.isTrigger)
                            from other in all
                            where !other.isTrigger && !Related(own, other) && Overlap(own, next, other)
                            select (own, other)).ToList();
                foreach (var (own, other) in hits)
                {
                    touching.Add(Pair(own, other));
                    if (contacts.Contains(Pair(own, other))) continue;
                    Scene.SendToObject(own.gameObject, "OnCollisionEnter", new Collision { collider = other });
                    Scene.SendToObject(other.gameObject, "OnCollisionEnter", new Collision { collider = own });
                }
                // Any touch zeroes the whole velocity and leaves the body where it was, unlike
                // Unity, which separates the bodies and lets them bounce or slide.
                if (hits.Count > 0) body.velocity = Vector3.zero;
                else body.transform.position = next;
            }

            all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && !Related(all[i], all[j]) && Overlap(all[i], all[i].transform.position, all[j]))
                        now.Add(Pair(all[i], all[j]));
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)))
            {
                Scene.SendToObject(a.gameObject, "OnTriggerEnter", b);
                Scene.SendToObject(b.gameObject, "OnTriggerEnter", a);
            }
            // Only OnTriggerExit ends a contact; OnCollisionExit, OnCollisionStay and
            // OnTriggerStay are never sent here, unlike Unity.
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p) && !touching.Contains(p) && p.Item1.Live && p.Item2.Live && (p.Item1.isTrigger || p.Item2.isTrigger)).ToList())
            {
                Scene.SendToObject(a.gameObject, "OnTriggerExit", b);
                Scene.SendToObject(b.gameObject, "OnTriggerExit", a);
            }
            contacts.Clear();
            contacts.UnionWith(now);
            contacts.UnionWith(touching);
        }
    }
}
