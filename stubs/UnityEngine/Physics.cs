// Stand-in for the Unity engine (colliders, Rigidbody, Collision, LayerMask): a plain .NET
// replacement, not Unity's code, and no physics engine. Colliders are world-space boxes from
// their transforms; after each frame's updates, pairs that begin or stop overlapping get
// OnTriggerEnter/OnTriggerExit (or OnCollisionEnter/OnCollisionExit) on both sides.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Gives colliders world-space boxes and tracks which live pairs overlap from frame to frame; a
    /// collider type with no bounds override counts as a point at its transform's position in this
    /// stub, where Unity uses the collider's true shape.
    /// </summary>
    public class Collider : Component
    {
        internal bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody r = t.m_GameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        /// <summary>The world-space axis-aligned box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, new Vector3(0f, 0f, 0f)); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = new Vector3(0f, 0f, 0f);
        public Vector3 size = new Vector3(1f, 1f, 1f);

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 c = t.TransformPoint(center);
                Vector3 half = Transform.Mul(t.lossyScale, new Vector3(size.x * 0.5f, size.y * 0.5f, size.z * 0.5f));
                Quaternion r = t.rotation;
                // Extent of the rotated box along each world axis.
                Vector3 ax = Transform.Rot(r, new Vector3(half.x, 0f, 0f));
                Vector3 ay = Transform.Rot(r, new Vector3(0f, half.y, 0f));
                Vector3 az = Transform.Rot(r, new Vector3(0f, 0f, half.z));
                Vector3 e = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(c, new Vector3(e.x * 2f, e.y * 2f, e.z * 2f));
            }
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Nothing moves a body in this stub, unlike Unity, which simulates a non-kinematic
        /// Rigidbody with gravity and velocity.
        /// </summary>
        public bool isKinematic;
    }

    public class Collision
    {
        internal Collider m_Collider;
        public GameObject gameObject { get { return m_Collider.gameObject; } }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only these built-in layers are known here, so a project's own layer gives -1 or "",
        /// unlike Unity, which returns the names set in the project.
        /// </summary>
        internal static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> kv in names) if (kv.Value == layerName) return kv.Key;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            string n;
            return names.TryGetValue(layer, out n) ? n : "";
        }

    }

    /// <summary>The overlap checks HostLoop runs after each frame's updates.</summary>
    internal static class Contacts
    {
        // Layer pairs that never touch (the project's collision matrix, set by the host).
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static readonly Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        internal static void Clear() { touching.Clear(); }

        static bool Live(Collider c)
        {
            return !c.m_Destroyed && c.m_Enabled && c.m_GameObject.activeInHierarchy && !Engine.InPrefab(c.m_GameObject);
        }

        static bool AxisOverlap(float aMin, float aMax, float bMin, float bMax)
        {
            if (aMin == aMax || bMin == bMax) return aMin <= bMax && bMin <= aMax;
            return aMin < bMax && bMin < aMax;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
            return AxisOverlap(a0.x, a1.x, b0.x, b1.x) && AxisOverlap(a0.y, a1.y, b0.y, b1.y) && AxisOverlap(a0.z, a1.z, b0.z, b1.z);
        }

        internal static void Step()
        {
            List<Collider> live = new List<Collider>();
            foreach (GameObject go in Engine.allObjects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || Engine.InPrefab(go)) continue;
                foreach (Component c in go.m_Components)
                    if (c is Collider && Live((Collider)c)) live.Add((Collider)c);
            }
            List<Bounds> boxes = new List<Bounds>(live.Count);
            List<Rigidbody> bodies = new List<Rigidbody>(live.Count);
            foreach (Collider c in live) { boxes.Add(c.bounds); bodies.Add(c.attachedRigidbody); }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (ReferenceEquals(a.m_GameObject, b.m_GameObject)) continue;
                    // Colliders of one rigidbody never touch each other.
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    int la = a.m_GameObject.m_Layer, lb = b.m_GameObject.m_Layer;
                    if (ignoredLayers.Contains((la, lb)) || ignoredLayers.Contains((lb, la))) continue;
                    // A trigger pair gets messages here even when neither side has a rigidbody;
                    // Unity sends trigger messages only when at least one of the two has one.
                    if (!a.isTrigger && !b.isTrigger && !Moves(bodies[i]) && !Moves(bodies[j])) continue;
                    // Rotated boxes are tested by their enclosing world-axis boxes, so they can
                    // touch here where Unity's oriented boxes would not, and no Stay messages are
                    // ever sent.
                    if (Overlap(boxes[i], boxes[j])) now.Add((a, b));
                }

            // Pairs that parted while both stay live get the exit message; pairs that lost a
            // collider (disabled, inactive, destroyed) are dropped silently.
            List<(Collider, Collider)> gone = new List<(Collider, Collider)>();
            foreach (KeyValuePair<(Collider, Collider), bool> kv in touching)
                if (!now.Contains(kv.Key)) gone.Add(kv.Key);
            foreach ((Collider a, Collider b) in gone)
            {
                bool trigger = touching[(a, b)];
                touching.Remove((a, b));
                if (Live(a) && Live(b)) Send(a, b, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger);
            }
            foreach ((Collider a, Collider b) in now)
            {
                if (touching.ContainsKey((a, b))) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                touching[(a, b)] = trigger;
                Send(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
            }
        }

        static bool Moves(Rigidbody r) { return r != null && !r.isKinematic; }

        static void Send(Collider a, Collider b, string message, bool trigger)
        {
            if (!Live(a) || !Live(b)) return;
            Deliver(a, message, trigger ? (object)b : new Collision { m_Collider = b });
            if (!Live(a) || !Live(b)) return;
            Deliver(b, message, trigger ? (object)a : new Collision { m_Collider = a });
        }

        /// <summary>To the collider's object and, if elsewhere, its rigidbody's object; disabled scripts get it too, as in Unity.</summary>
        static void Deliver(Collider to, string message, object arg)
        {
            to.m_GameObject.SendQuiet(message, arg, true);
            Rigidbody r = to.attachedRigidbody;
            if (r != null && !ReferenceEquals(r.m_GameObject, to.m_GameObject) && !r.m_Destroyed)
                r.m_GameObject.SendQuiet(message, arg, true);
        }
    }
}
