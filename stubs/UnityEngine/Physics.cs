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
                // The box is worked out even for a disabled collider or an inactive object; Unity
                // gives empty bounds then.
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
        /// <summary>
        /// The box always stands along the local y axis; Unity's capsule can also lie along x or z
        /// through its direction property.
        /// </summary>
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
            // Force counts as Acceleration and Impulse as VelocityChange, as for a mass of 1;
            // Unity divides Force and Impulse by the body's mass, or a torque by its inertia.
            return mode == ForceMode.Force || mode == ForceMode.Acceleration ? amount * Time.deltaTime : amount;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
        /// <summary>
        /// The position is ignored, so no torque comes from it; Unity also turns the body when the
        /// force acts off its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }
    }

    public struct RaycastHit
    {
        public Collider collider;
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
        /// <summary>
        /// Gravity is a fixed pull along y; Unity's Physics.gravity is a settable Vector3, by
        /// default (0, -9.81, 0).
        /// </summary>
        public const float gravity = -9.81f;
        const int DefaultRaycastLayers = ~(1 << 2);

        static Dictionary<(Collider, Collider), bool> triggerPairs = new Dictionary<(Collider, Collider), bool>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        // The world boxes of the last step: queries see the physics as the last step left it.
        static List<(Collider collider, Bounds box)> world = new List<(Collider, Bounds)>();

        internal static void Reset()
        {
            triggerPairs.Clear();
            contacts.Clear();
            world.Clear();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            Vector3 dir = direction.normalized;
            foreach (var (collider, box) in world)
            {
                // Triggers are always skipped; Unity's raycasts hit them by default, as
                // Physics.queriesHitTriggers starts true.
                if (collider.isTrigger || (layerMask & (1 << collider.gameObject.layer)) == 0 || !collider.Live)
                    continue;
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
                    hitInfo = new RaycastHit { collider = collider, distance = near };
            }
            return hitInfo.collider != null;
        }

        static float Volume(Bounds a, Bounds b)
        {
            return Overlap(a, b, out Vector3 depth) ? depth.x * depth.y * depth.z : 0;
        }

        static bool Overlap(Bounds a, Bounds b, out Vector3 depth)
        {
            depth = new Vector3();
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                depth[axis] = Math.Min(aMax[axis], bMax[axis]) - Math.Max(aMin[axis], bMin[axis]);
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
            Collider[] colliders = Engine.colliders.Where(c => c.Live).ToArray();
            Rigidbody[] owners = colliders.Select(c => c.attachedRigidbody).ToArray();
            foreach (Rigidbody body in owners.Where(b => b != null && !b.isKinematic).Distinct())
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

            Bounds[] boxes = colliders.Select(c => c.bounds).ToArray();
            List<Collision[]> entered = new List<Collision[]>();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in owners.Where(b => b != null && !b.isKinematic).Distinct())
            {
                int[] mine = Enumerable.Range(0, colliders.Length).Where(i => owners[i] == body).ToArray();
                foreach (int own in mine.Where(i => !colliders[i].isTrigger))
                {
                    // The deepest overlaps first, so that a body resting across two blocks is lifted by
                    // the one it stands on before the seam can stop it.
                    Bounds start = boxes[own];
                    foreach (int other in Enumerable.Range(0, colliders.Length).Where(i => owners[i] != body && !colliders[i].isTrigger)
                        .Select(i => (i, Volume(start, boxes[i]))).Where(p => p.Item2 > 0).OrderByDescending(p => p.Item2).Select(p => p.Item1).ToList())
                    {
                        if (!Overlap(boxes[own], boxes[other], out Vector3 depth))
                            continue;
                        int axis = depth.x < depth.y ? (depth.x < depth.z ? 0 : 2) : (depth.y < depth.z ? 1 : 2);
                        float side = boxes[own].center[axis] < boxes[other].center[axis] ? -1 : 1;
                        Vector3 push = new Vector3();
                        push[axis] = side * depth[axis];
                        body.transform.position += push;
                        foreach (int i in mine)
                            boxes[i] = colliders[i].bounds;
                        Vector3 relative = body.velocity - (owners[other] != null ? owners[other].velocity : Vector3.zero);
                        if (body.velocity[axis] * side < 0)
                        {
                            Vector3 v = body.velocity;
                            v[axis] = 0;
                            body.velocity = v;
                        }
                        var key = Key(colliders[own], colliders[other]);
                        if (touching.Add(key) && !contacts.Contains(key))
                            entered.Add(new[] { new Collision { collider = colliders[other], relativeVelocity = relative }, new Collision { collider = colliders[own], relativeVelocity = -relative } });
                    }
                }
            }
            contacts = touching;
            world = colliders.Zip(boxes).ToList();

            Dictionary<(Collider, Collider), bool> current = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < colliders.Length; i++)
            {
                if (owners[i] == null)
                    continue;
                for (int j = 0; j < colliders.Length; j++)
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && owners[i] != owners[j] && Overlap(boxes[i], boxes[j], out _))
                        current[Key(colliders[i], colliders[j])] = true;
            }
            foreach (var pair in current.Keys)
            {
                if (!triggerPairs.ContainsKey(pair))
                    SendPair(pair, "OnTriggerEnter");
                SendPair(pair, "OnTriggerStay");
            }
            // As in Unity, a collider deactivated or destroyed inside a trigger sends no exit.
            foreach (var pair in triggerPairs.Keys.Where(p => !current.ContainsKey(p) && p.Item1.Live && p.Item2.Live).ToList())
                SendPair(pair, "OnTriggerExit");
            triggerPairs = current;

            // Only OnCollisionEnter is ever sent; Unity also sends OnCollisionStay and
            // OnCollisionExit.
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
