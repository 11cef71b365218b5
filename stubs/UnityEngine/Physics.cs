// Stand-in for the Unity engine's physics, plain: bodies under gravity and forces, a sphere that
// meets boxes, OnCollisionEnter on the frame a touch starts. Not PhysX: written from how the game
// calls it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionZ = 8 }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        private const float Skin = 0.02f;

        internal static void Simulate(float dt)
        {
            var boxes = Engine.Live<BoxCollider>().Where(b => b.enabled).ToArray();
            foreach (var body in Engine.Live<Rigidbody>())
            {
                if (body.isKinematic)
                {
                    body.pendingChange = Vector3.zero;
                    continue;
                }
                body.velocity += body.pendingChange + (body.useGravity ? gravity * dt : Vector3.zero);
                body.pendingChange = Vector3.zero;
                if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) body.velocity.x = 0;
                if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) body.velocity.z = 0;
                var w = body.angularVelocity;
                if (w.magnitude > 0) body.transform.rotation = Quaternion.AngleAxis(w.magnitude * Mathf.Rad2Deg * dt, w) * body.transform.rotation;

                var sphere = body.GetComponent<SphereCollider>();
                if (!body.detectCollisions || sphere == null || !sphere.enabled)
                {
                    body.transform.position += body.velocity * dt;
                    continue;
                }
                var move = body.velocity * dt;
                var steps = Math.Max(1, (int)Math.Ceiling(move.magnitude / 0.05f));
                for (var i = 0; i < steps && !body.isKinematic; i++)
                {
                    body.transform.position += body.velocity * (dt / steps);
                    if (Touch(body, sphere, boxes)) break;
                }
            }
        }

        // Resolves every contact and raises OnCollisionEnter for new ones; true if one was new.
        private static bool Touch(Rigidbody body, SphereCollider sphere, BoxCollider[] boxes)
        {
            var radius = sphere.radius * body.transform.lossyScale.x;
            var entered = new List<Collision>();
            var touching = new HashSet<Collider>();
            foreach (var box in boxes.Where(b => b.gameObject != body.gameObject && b.enabled && b.gameObject.activeInHierarchy))
            {
                var center = body.transform.TransformPoint(sphere.center);
                var local = box.transform.InverseTransformPoint(center) - box.center;
                var half = box.size / 2;
                var clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y),
                                          Mathf.Clamp(local.z, -half.z, half.z));
                var closest = box.transform.TransformPoint(clamped + box.center);
                var distance = (center - closest).magnitude;
                // A touch goes on while within the skin, and starts only on contact.
                if (distance >= radius + Skin || distance >= radius && !body.touching.Contains(box)) continue;
                touching.Add(box);
                if (distance >= radius) continue;

                var normal = distance > 1e-4f ? (center - closest) / distance : Vector3.up;
                // A body held in x and z can only be pushed up or down.
                if (body.constraints != RigidbodyConstraints.None)
                {
                    normal = Mathf.Abs(normal.y) > 0.5f ? new Vector3(0, Math.Sign(normal.y), 0) : Vector3.zero;
                }
                var otherBody = box.GetComponent<Rigidbody>();
                var relative = (otherBody == null ? Vector3.zero : otherBody.velocity) - body.velocity;
                var into = Vector3.Dot(body.velocity, normal);
                if (into < 0) body.velocity -= normal * into;
                body.transform.position += normal * (radius - distance);
                if (!body.touching.Contains(box))
                {
                    entered.Add(new Collision(box, closest, relative));
                }
            }
            body.touching = touching;
            foreach (var collision in entered)
            {
                // Only the moving body's scripts get OnCollisionEnter. The box's object gets none,
                // and no OnCollisionStay or OnCollisionExit is sent, unlike Unity, which notifies
                // both sides.
                foreach (var b in body.gameObject.GetComponents<MonoBehaviour>()) Engine.Call(b, "OnCollisionEnter", collision);
            }
            return entered.Count > 0;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
        [SerializeField] private bool _isKinematic;
        internal Vector3 pendingChange;
        internal HashSet<Collider> touching = new HashSet<Collider>();

        /// <summary>Turning it on stops the body.</summary>
        public bool isKinematic
        {
            get => _isKinematic;
            set
            {
                _isKinematic = value;
                if (!value) return;
                velocity = angularVelocity = pendingChange = Vector3.zero;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic) return;
            pendingChange += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime
                : mode == ForceMode.Impulse ? force / mass : force;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>
        /// Only a disabled collider gives empty bounds here. Unity also gives empty bounds when the
        /// object is inactive.
        /// </summary>
        public Bounds bounds => enabled ? WorldBounds() : default;

        /// <summary>
        /// A SphereCollider takes this base version, so its bounds are a zero-size box at the
        /// transform's position that ignores radius and center. Unity's bounds enclose the sphere.
        /// </summary>
        protected virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected override Bounds WorldBounds()
        {
            var corners = new List<Vector3>();
            for (var i = 0; i < 8; i++)
            {
                var c = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                corners.Add(transform.TransformPoint(center + Vector3.Scale(c, size)));
            }
            var min = new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z));
            var max = new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z));
            return new Bounds((min + max) / 2, max - min);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collision(Collider collider, Vector3 point, Vector3 relativeVelocity)
        {
            this.collider = collider;
            contacts = new[] {new ContactPoint {point = point}};
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Every name but "Obstacle" gives 0 here, while Unity returns -1 for a layer name that is
        /// not defined.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "Obstacle" ? 8 : 0;
    }
}
