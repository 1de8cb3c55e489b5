// Stand-in for the Unity engine (not Unity): plain physics. Every collider counts as its world
// axis-aligned box; bodies fall, move and are pushed out of solid colliders; no friction and no
// rotation from contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        /// <summary>
        /// The world axis-aligned box of the local box turned and scaled by the transform.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Matrix4x4 matrix = transform.localToWorldMatrix;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 offset = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 p = matrix.MultiplyPoint3x4(LocalCenter + Vector3.Scale(offset, LocalSize));
                    for (int axis = 0; axis < 3; axis++)
                    {
                        min[axis] = Math.Min(min[axis], p[axis]);
                        max[axis] = Math.Max(max[axis], p[axis]);
                    }
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }

        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.prefab; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float maxAngularVelocity = 7;
        public bool useGravity = true, isKinematic;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            return mode == ForceMode.Force || mode == ForceMode.Acceleration ? amount * Time.deltaTime : amount;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform
        {
            get
            {
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }

        /// <summary>
        /// The other side's rigidbody if it has one, else its collider.
        /// </summary>
        public Component other { get { return (Component)collider.attachedRigidbody ?? collider; } }
    }

    public static class Physics
    {
        public const float gravity = -9.81f;
        const int DefaultRaycastLayers = ~(1 << 2);

        static Dictionary<(Collider, Collider), bool> triggerPairs = new Dictionary<(Collider, Collider), bool>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            triggerPairs.Clear();
            contacts.Clear();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            Vector3 dir = direction.normalized;
            foreach (Collider collider in Colliders().Where(c => !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Bounds box = collider.bounds;
                Vector3 min = box.min, max = box.max;
                if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y && origin.z > min.z && origin.z < max.z)
                    continue;
                float near = 0, far = maxDistance;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    if (Math.Abs(dir[axis]) < 1e-8f)
                    {
                        miss = origin[axis] < min[axis] || origin[axis] > max[axis];
                        continue;
                    }
                    float t1 = (min[axis] - origin[axis]) / dir[axis], t2 = (max[axis] - origin[axis]) / dir[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss && near < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = collider, distance = near, point = origin + dir * near };
            }
            return hitInfo.collider != null;
        }

        static List<Collider> Colliders()
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled).ToList();
        }

        static float Volume(Bounds a, Bounds b)
        {
            return Overlap(a, b, out Vector3 depth) ? depth.x * depth.y * depth.z : 0;
        }

        static bool Overlap(Bounds a, Bounds b, out Vector3 depth)
        {
            depth = new Vector3();
            for (int axis = 0; axis < 3; axis++)
            {
                depth[axis] = Math.Min(a.max[axis], b.max[axis]) - Math.Max(a.min[axis], b.min[axis]);
                if (depth[axis] <= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// One step: bodies move, are pushed out of solid colliders, then the trigger and collision
        /// messages are sent.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = Colliders();
            List<Rigidbody> bodies = colliders.Select(c => c.attachedRigidbody).Where(b => b != null).Distinct().ToList();
            Dictionary<Collider, Rigidbody> owners = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (Rigidbody body in bodies.Where(b => !b.isKinematic))
            {
                if (body.useGravity)
                    body.velocity += new Vector3(0, gravity * dt, 0);
                body.transform.position += body.velocity * dt;
                if (body.angularVelocity.magnitude > body.maxAngularVelocity)
                    body.angularVelocity = body.angularVelocity.normalized * body.maxAngularVelocity;
                float angle = body.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (angle > 0)
                    body.transform.rotation = Quaternion.AngleAxis(angle, body.angularVelocity) * body.transform.rotation;
            }

            List<Collision[]> entered = new List<Collision[]>();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in bodies.Where(b => !b.isKinematic))
                foreach (Collider own in colliders.Where(c => owners[c] == body && !c.isTrigger))
                {
                    // The deepest overlaps first, so that a body resting across two blocks is lifted by
                    // the one it stands on before the seam can stop it.
                    Bounds start = own.bounds;
                    foreach (Collider other in colliders.Where(c => owners[c] != body && !c.isTrigger)
                        .Select(c => (c, Volume(start, c.bounds))).Where(p => p.Item2 > 0).OrderByDescending(p => p.Item2).Select(p => p.Item1).ToList())
                    {
                        Bounds a = own.bounds, b = other.bounds;
                        if (!Overlap(a, b, out Vector3 depth))
                            continue;
                        int axis = depth.x < depth.y ? (depth.x < depth.z ? 0 : 2) : (depth.y < depth.z ? 1 : 2);
                        float side = a.center[axis] < b.center[axis] ? -1 : 1;
                        Vector3 push = new Vector3();
                        push[axis] = side * depth[axis];
                        body.transform.position += push;
                        Vector3 otherVelocity = owners[other] != null ? owners[other].velocity : Vector3.zero;
                        Vector3 relative = body.velocity - otherVelocity;
                        if (body.velocity[axis] * side < 0)
                        {
                            Vector3 v = body.velocity;
                            v[axis] = 0;
                            body.velocity = v;
                        }
                        var key = Key(own, other);
                        if (touching.Add(key) && !contacts.Contains(key))
                            entered.Add(new[] { new Collision { collider = other, relativeVelocity = relative }, new Collision { collider = own, relativeVelocity = -relative } });
                    }
                }
            contacts = touching;

            Dictionary<(Collider, Collider), bool> current = new Dictionary<(Collider, Collider), bool>();
            List<Bounds> boxes = colliders.Select(c => c.bounds).ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                if (owners[a] == null)
                    continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && owners[a] != owners[b] && Overlap(boxes[i], boxes[j], out _))
                        current[Key(a, b)] = true;
                }
            }
            foreach (var pair in current.Keys)
            {
                if (!triggerPairs.ContainsKey(pair))
                    SendPair(pair, "OnTriggerEnter");
                SendPair(pair, "OnTriggerStay");
            }
            foreach (var pair in triggerPairs.Keys.Where(p => !current.ContainsKey(p)).ToList())
                SendPair(pair, "OnTriggerExit");
            triggerPairs = current;

            foreach (Collision[] pair in entered)
            {
                Send(pair[1].collider, "OnCollisionEnter", pair[0]);
                Send(pair[0].collider, "OnCollisionEnter", pair[1]);
            }
        }

        static (Collider, Collider) Key(Collider a, Collider b)
        {
            return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
        }

        static void SendPair((Collider, Collider) pair, string message)
        {
            Send(pair.Item1, message, pair.Item2);
            Send(pair.Item2, message, pair.Item1);
        }

        /// <summary>
        /// To the collider's object and to its rigidbody's object, once each.
        /// </summary>
        static void Send(Collider receiver, string message, object argument)
        {
            if (!receiver)
                return;
            Rigidbody body = receiver.attachedRigidbody;
            Engine.SendMessage(receiver.gameObject, message, argument);
            if (body != null && body.gameObject != receiver.gameObject)
                Engine.SendMessage(body.gameObject, message, argument);
        }
    }
}
