// Stand-in for the Unity engine (UnityEngine): simple physics on axis-aligned boxes, with gravity,
// forces, drag, blocking and pushing, collision and trigger messages, and the scene queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Engine.Step / mass); break;
                case ForceMode.Acceleration: velocity += force * Engine.Step; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) =>
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0);

        // Pushes away from the point, falling linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 away = transform.position - (explosionPosition - new Vector3(0, upwardsModifier, 0));
            float distance = away.magnitude;
            if (explosionRadius > 0 && distance > explosionRadius)
            {
                return;
            }
            float share = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            AddForce(away.normalized * (explosionForce * share), ForceMode.Force);
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        internal virtual Vector3 LocalHalfSize => Vector3.zero;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal (Vector3 min, Vector3 max) Box()
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            Vector3 h = Vector3.Scale(LocalHalfSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            return (c - h, c + h);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalHalfSize => size / 2;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 LocalHalfSize => new Vector3(radius, radius, radius);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 LocalHalfSize => new Vector3(radius, Math.Max(height / 2, radius), radius);
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Transform transform => collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> _ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> _contacts = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> _triggers = new HashSet<(Collider, Collider)>();

        internal static void Clear()
        {
            _ignored.Clear();
            _contacts.Clear();
            _triggers.Clear();
        }

        static (Collider, Collider) Pair(Collider a, Collider b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);

        public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);

        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore)
            {
                _ignored.Add(Pair(a, b));
            }
            else
            {
                _ignored.Remove(Pair(a, b));
            }
        }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
        {
            const float Touch = 1e-4f;
            for (int i = 0; i < 3; i++)
            {
                if (a.min[i] >= b.max[i] - Touch || a.max[i] <= b.min[i] + Touch)
                {
                    return false;
                }
            }
            return true;
        }

        static List<Collider> SceneColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Collider collider && collider.enabled)
                        {
                            list.Add(collider);
                        }
                    }
                }
            }
            return list;
        }

        static Dictionary<Collider, (Vector3 min, Vector3 max)> _boxes;
        static Dictionary<Collider, Rigidbody> _bodies;

        /// <summary>
        /// One step: each moving body goes one axis at a time; a move into a solid it did not already
        /// overlap is cancelled on that axis, and a free body in the way takes the velocity.
        /// </summary>
        internal static void Simulate(float dt)
        {
            List<Collider> colliders = SceneColliders();
            _boxes = new Dictionary<Collider, (Vector3, Vector3)>();
            _bodies = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in colliders)
            {
                _boxes[c] = c.Box();
                _bodies[c] = c.attachedRigidbody;
            }
            HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
            foreach (GameObject go in Engine.objects)
            {
                Rigidbody body = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
                if (body == null || body.isKinematic)
                {
                    continue;
                }
                if (body.useGravity)
                {
                    body.velocity += gravity * dt;
                }
                ConstantForce constant = body.GetComponent<ConstantForce>();
                if (constant != null && constant.enabled)
                {
                    body.velocity += constant.force * (dt / body.mass);
                }
                body.velocity *= Math.Max(0, 1 - body.drag * dt);
                List<Collider> own = colliders.FindAll(c => _bodies[c] == body);
                for (int axis = 0; axis < 3; axis++)
                {
                    float move = body.velocity[axis] * dt;
                    if (move == 0)
                    {
                        continue;
                    }
                    List<(Collider, Collider)> before = Touching(own, colliders, body);
                    Vector3 position = body.transform.position;
                    Vector3 moved = position;
                    moved[axis] += move;
                    Place(body, own, moved);
                    foreach ((Collider mine, Collider other) in Touching(own, colliders, body))
                    {
                        if (before.Contains((mine, other)))
                        {
                            continue;
                        }
                        Place(body, own, position);
                        Rigidbody pushed = _bodies[other];
                        if (pushed != null && !pushed.isKinematic)
                        {
                            Vector3 v = pushed.velocity;
                            v[axis] = body.velocity[axis];
                            pushed.velocity = v;
                        }
                        Vector3 stopped = body.velocity;
                        stopped[axis] = 0;
                        body.velocity = stopped;
                        contacts.Add(Pair(mine, other));
                        break;
                    }
                }
            }
            foreach ((Collider a, Collider b) in contacts)
            {
                string message = _contacts.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
                Notify(a, message, new Collision { collider = b });
                Notify(b, message, new Collision { collider = a });
            }
            _contacts = contacts;
            Triggers(colliders);
        }

        static void Place(Rigidbody body, List<Collider> own, Vector3 position)
        {
            body.transform.position = position;
            foreach (Collider c in own)
            {
                _boxes[c] = c.Box();
            }
        }

        static List<(Collider, Collider)> Touching(List<Collider> own, List<Collider> colliders, Rigidbody body)
        {
            List<(Collider, Collider)> touching = new List<(Collider, Collider)>();
            foreach (Collider mine in own)
            {
                if (mine.isTrigger)
                {
                    continue;
                }
                foreach (Collider other in colliders)
                {
                    if (!other.isTrigger && _bodies[other] != body && Overlap(_boxes[mine], _boxes[other]) && !_ignored.Contains(Pair(mine, other)))
                    {
                        touching.Add((mine, other));
                    }
                }
            }
            return touching;
        }

        // A trigger that overlaps another collider, one of the two on a body, is told on entry and
        // on every step after, and so is the other side.
        static void Triggers(List<Collider> colliders)
        {
            HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = _bodies[a], rb = _bodies[b];
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && Overlap(_boxes[a], _boxes[b]) && !_ignored.Contains(Pair(a, b)))
                    {
                        triggers.Add(Pair(a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in triggers)
            {
                string message = _triggers.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                if (a && b)
                {
                    Notify(a, message, b);
                }
                if (a && b)
                {
                    Notify(b, message, a);
                }
            }
            _triggers = triggers;
        }

        // To the behaviours on the collider's object and on its body's object.
        static void Notify(Collider target, string message, object argument)
        {
            Rigidbody body = target.attachedRigidbody;
            List<GameObject> objects = new List<GameObject> { target.gameObject };
            if (body != null && body.gameObject != target.gameObject)
            {
                objects.Add(body.gameObject);
            }
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && b.enabled && go.activeInHierarchy)
                    {
                        Engine.Send(b, message, argument);
                    }
                }
            }
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return SceneColliders().FindAll(c =>
            {
                (Vector3 min, Vector3 max) = c.Box();
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
        }

        // The nearest box along the ray, skipping boxes that hold its origin.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Collider c in SceneColliders())
            {
                (Vector3 min, Vector3 max) = c.Box();
                float enter = 0, exit = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(ray.direction[i]) < 1e-6f)
                    {
                        if (ray.origin[i] < min[i] || ray.origin[i] > max[i])
                        {
                            exit = -1;
                        }
                        continue;
                    }
                    float t1 = (min[i] - ray.origin[i]) / ray.direction[i];
                    float t2 = (max[i] - ray.origin[i]) / ray.direction[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter > 0 && enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * enter };
                }
            }
            return nearest < float.MaxValue;
        }
    }
}
