// Stand-in for UnityEngine's physics: colliders, Rigidbody, hits and queries (plain .NET; queries find nothing). After each fixed
// step, colliders whose boxes meet (the way each moved since the last step counted) raise OnTriggerEnter/Stay/Exit when one is a trigger.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        private static readonly List<Collider> s_All = new List<Collider>();
        private static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        private Vector3? m_LastCenter;

        public Collider()
        {
            if (s_All.Count == 0) EngineLoop.OnFixedUpdate += Triggers;
            s_All.Add(this);
        }

        private static void Triggers()
        {
            s_All.RemoveAll(c => c == null);
            var live = s_All.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
            var boxes = live.ConvertAll(c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            // Any pair with a trigger counts here. Unity sends trigger messages only when one of
            // the two also has a Rigidbody.
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && live[i].gameObject != live[j].gameObject
                        && (Swept(live[i], boxes[i]).Intersects(boxes[j]) || Swept(live[j], boxes[j]).Intersects(boxes[i])))
                        now.Add((live[i], live[j]));
            foreach (var c in s_All) c.m_LastCenter = null;
            for (int i = 0; i < live.Count; i++) live[i].m_LastCenter = boxes[i].center;
            foreach (var pair in now) Touch(pair, s_Touching.Remove(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in s_Touching) Touch(pair, "OnTriggerExit");
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        // The box stretched back over the way it came since the last step.
        private static Bounds Swept(Collider c, Bounds b)
        {
            if (c.m_LastCenter is Vector3 last) b.Encapsulate(new Bounds(last, b.size));
            return b;
        }

        private static void Touch((Collider, Collider) pair, string message)
        {
            if (pair.Item1 != null && pair.Item1.gameObject != null) pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            if (pair.Item2 != null && pair.Item2.gameObject != null) pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        protected virtual Vector3 LocalCenter => Vector3.zero;
        protected virtual Vector3 LocalSize => Vector3.zero;
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null) return new Bounds(LocalCenter, LocalSize);
                Vector3 s = Vector3.Scale(LocalSize, t.lossyScale);
                Vector3 e = s * 0.5f;
                Quaternion r = t.rotation;
                Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
                Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(t.TransformPoint(LocalCenter), ext * 2f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalSize
        {
            get
            {
                float d = radius * 2f, h = Math.Max(height, d);
                return direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
            }
        }
    }

    // Moves by its velocity, forces and gravity after each fixed step; nothing collides.
    public class Rigidbody : Component
    {
        private static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        private static bool s_Hooked;
        [NonSerialized] private Vector3 m_Force;

        public Rigidbody()
        {
            s_Bodies.Add(this);
            if (!s_Hooked) { s_Hooked = true; EngineLoop.OnFixedUpdate += Simulate; }
        }

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>
        /// These move the transform at once. Unity applies MovePosition and MoveRotation during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += force; break;
                case ForceMode.Acceleration: m_Force += force * mass; break;
                case ForceMode.Impulse: velocity += force / Math.Max(mass, 1e-7f); break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        private static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            s_Bodies.RemoveAll(b => b == null);
            foreach (Rigidbody b in s_Bodies.ToArray())
            {
                if (b == null || b.gameObject == null || !b.gameObject.activeInHierarchy) continue;
                if (b.isKinematic) { b.m_Force = Vector3.zero; continue; }
                Vector3 v = b.velocity + b.m_Force / Math.Max(b.mass, 1e-7f) * dt;
                if (b.useGravity) v += Physics.gravity * dt;
                v *= Math.Max(0f, 1f - dt * b.drag);
                b.velocity = v;
                b.m_Force = Vector3.zero;
                if (v != Vector3.zero) b.transform.position += v * dt;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Transform transform => collider != null ? collider.transform : (rigidbody != null ? rigidbody.transform : null);
        public GameObject gameObject => collider != null ? collider.gameObject : (rigidbody != null ? rigidbody.gameObject : null);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray) => false;
        public static bool Raycast(Ray ray, float maxDistance) => false;
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => false;
        public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q) => false;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) { hitInfo = default(RaycastHit); return false; }

        public static bool Linecast(Vector3 start, Vector3 end) => false;
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => false;
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction q) => false;
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default(RaycastHit); return false; }

        public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q) => new RaycastHit[0];

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results) => 0;
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance) => 0;
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask) => 0;
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction q) => 0;
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results) => 0;
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance) => 0;
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) => 0;
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction q) => 0;

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask) => new RaycastHit[0];
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) => new RaycastHit[0];
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction q) => 0;
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask) => 0;
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction q) => 0;
        public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => new Collider[0];
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q) => new Collider[0];
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask) => 0;
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction q) => 0;

        /// <summary>
        /// These do nothing, so ignored pairs still raise trigger messages here. In Unity, ignored
        /// pairs get none.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
    }

    public class Collider2D : Behaviour
    {
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => new RaycastHit2D[0];
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => new RaycastHit2D[0];
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D[0];
        public static Collider2D OverlapPoint(Vector2 point) => null;
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => null;
    }
}
