// Stand-in for Unity's physics: sphere-bounded colliders that send trigger and collision messages, and Rigidbody integration.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>
        /// Every collider is treated here as a sphere around its transform position, with a radius
        /// of half the largest absolute world scale axis, whatever its shape; Unity tests the real
        /// box, capsule or mesh shape.
        /// </summary>
        internal virtual float Radius {
            get {
                Vector3 s = transform.lossyScale;
                return 0.5f * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
        internal Vector3 Center { get { return transform.position; } }
        internal bool Live { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        internal override float Radius { get { return m_Radius * base.Radius * 2; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag = 0;
        [SerializeField] float m_AngularDrag = 0.05f, m_MaxAngularVelocity = 7;
        [SerializeField] bool m_UseGravity = true, m_IsKinematic;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force) { if (!m_IsKinematic) velocity += force * Time.fixedDeltaTime / mass; }
        /// <summary>
        /// Adds the rotated torque times the fixed step straight to angular velocity, ignoring
        /// mass; Unity scales torque by the body's inertia tensor.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque) {
            if (!m_IsKinematic) angularVelocity += (rotation * torque) * Time.fixedDeltaTime;
        }
        /// <summary>
        /// The upwards modifier tilts the push direction here and no spin results, while Unity
        /// treats the explosion as centred that many units lower.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
            Vector3 dir = transform.position - explosionPosition;
            float falloff = explosionRadius > 0 ? 1 - Mathf.Clamp01(dir.magnitude / explosionRadius) : 1;
            AddForce((dir.normalized + Vector3.up * upwardsModifier).normalized * explosionForce * falloff);
        }

        internal void Integrate(float dt) {
            if (m_IsKinematic) return;
            if (m_UseGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1 - drag * dt);
            transform.position += velocity * dt;
            Vector3 w = angularVelocity * Mathf.Clamp01(1 - m_AngularDrag * dt);
            if (w.magnitude > m_MaxAngularVelocity) w = w.normalized * m_MaxAngularVelocity;
            angularVelocity = w;
            if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }

    public sealed class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        public static void IgnoreCollision(Collider collider1, Collider collider2) {
            ignored.Add(Tuple.Create(collider1, collider2));
            ignored.Add(Tuple.Create(collider2, collider1));
        }

        // The project's layer collision matrix: layers whose colliders never meet.
        static readonly HashSet<int> ignoredLayers = new HashSet<int>();

        public static void IgnoreLayerCollision(int layer1, int layer2) { ignoredLayers.Add(LayerPair(layer1, layer2)); }

        static int LayerPair(int layer1, int layer2) { return Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2); }

        public static Collider[] OverlapSphere(Vector3 position, float radius) {
            return colliders.FindAll(c => c.Live && !c.transform.root.gameObject.asset && (c.Center - position).magnitude < c.Radius + radius).ToArray();
        }

        internal static void Reset() { ignored.Clear(); touching.Clear(); }

        /// <summary>
        /// Only entry messages are sent and overlapping bodies are never pushed apart, unlike
        /// Unity, which also sends Stay and Exit messages and resolves the contacts.
        /// </summary>
        internal static void Step(float dt) {
            foreach (Rigidbody rb in bodies.ToArray())
                if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
            List<Collider> live = colliders.FindAll(c => c.Live && !c.transform.root.gameObject.asset);
            var attached = live.ConvertAll(c => c.attachedRigidbody);
            var now = new HashSet<Tuple<Collider, Collider>>();
            var entered = new List<Tuple<Collider, Collider>>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++) {
                    Collider a = live[i], b = live[j];
                    if ((object)attached[i] == attached[j] || (attached[i] == null && attached[j] == null)) continue;
                    var pair = Tuple.Create(a, b);
                    if (ignored.Contains(pair) || ignoredLayers.Contains(LayerPair(a.gameObject.layer, b.gameObject.layer))
                        || (a.Center - b.Center).magnitude >= a.Radius + b.Radius) continue;
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            touching = now;
            foreach (var pair in entered) {
                if (!pair.Item1.Live || !pair.Item2.Live) continue;
                if (pair.Item1.isTrigger || pair.Item2.isTrigger) {
                    Send(pair.Item1, "OnTriggerEnter", pair.Item2);
                    Send(pair.Item2, "OnTriggerEnter", pair.Item1);
                } else {
                    Send(pair.Item1, "OnCollisionEnter", Contact(pair.Item1, pair.Item2));
                    Send(pair.Item2, "OnCollisionEnter", Contact(pair.Item2, pair.Item1));
                }
            }
        }

        static Collision Contact(Collider self, Collider other) {
            Vector3 normal = (self.Center - other.Center).normalized;
            return new Collision {
                collider = other,
                contacts = new[] { new ContactPoint { normal = normal, point = other.Center + normal * other.Radius } }
            };
        }

        // Sent to every script on the collider's object, and on its rigidbody's object when that is another one.
        static void Send(Collider c, string message, object arg) {
            Receive(c.gameObject, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) Receive(rb.gameObject, message, arg);
        }

        static void Receive(GameObject go, string message, object arg) {
            if (go.destroyed) return;
            foreach (Component comp in go.components.ToArray())
                if (comp is MonoBehaviour) Engine.Call(comp, message, arg);
        }
    }
}
