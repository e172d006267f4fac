// Stand-in of UnityEngine.Physics for running the game without the engine: a plain fixed-step simulation
// (dynamic spheres and boxes against everything, kinematic movers, trigger and collision messages).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
        static Vector3 s_Gravity = DefaultGravity;
        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        // Unity sends physics messages to disabled MonoBehaviours too (documented for OnCollision*/OnTrigger*).
        const bool MessagesOnlyToEnabled = false;
        // Surfaces closer than this count as touching (Unity's default contact offset).
        const float ContactSkin = 0.01f;
        // Slower approaches than this do not bounce (Unity's default bounce threshold).
        const float BounceThreshold = 2f;

        // True when a sphere overlaps any enabled collider on the mask, triggers included (Unity's default).
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in Engine.AllComponents<Collider>())
            {
                if (c == null || !c.enabled || !c.HasShape || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 n, p; float sep;
                c.SphereContact(position, radius, out n, out sep, out p);
                if (sep < 0f) return true;
            }
            return false;
        }

        // ---- The step (called by Engine after FixedUpdate) ----

        sealed class Pair
        {
            public Collider a, b;          // for a contact: a belongs to a dynamic body, normal points from b to a
            public Rigidbody ba, bb;
            public Vector3 point, normal, relativeVelocity; // relativeVelocity = b's velocity - a's, before the contact
            public float separation;       // gap when found (negative: overlap)
            public float gap, impulse;      // gap left after the push-out; normal impulse given
        }

        // An unordered pair of colliders, compared by reference.
        sealed class PairKey : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y)
            {
                return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
            }
            public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b); }
        }

        static List<Pair> s_Contacts = new List<Pair>(), s_Triggers = new List<Pair>();

        internal static void InternalReset()
        {
            s_Gravity = DefaultGravity;
            s_Contacts = new List<Pair>();
            s_Triggers = new List<Pair>();
        }

        internal static void InternalStep(float dt)
        {
            if (dt <= 0f) return;

            // Live colliders with their bodies.
            var cols = new List<Collider>();
            var body = new List<Rigidbody>();
            List<Rigidbody> bodies = Engine.AllComponents<Rigidbody>();
            foreach (Rigidbody rb in bodies) rb.m_InertiaRadius = 0f;
            foreach (Collider c in Engine.AllComponents<Collider>())
            {
                if (c == null || !c.enabled || !c.HasShape) continue;
                Rigidbody rb = c.attachedRigidbody;
                // Inertia of a body: a solid sphere of its first sphere collider's radius, else of its first
                // collider's half size (kept negative until a sphere collider replaces it).
                if (rb != null)
                {
                    Vector3 centre; float r;
                    if (c.IsSphere(out centre, out r)) { if (rb.m_InertiaRadius <= 0f) rb.m_InertiaRadius = r; }
                    else if (rb.m_InertiaRadius == 0f) rb.m_InertiaRadius = -Collider.MaxAbs(c.bounds.extents);
                    if (!rb.detectCollisions) continue;
                }
                cols.Add(c);
                body.Add(rb);
            }
            var live = new HashSet<Collider>(cols, ReferenceComparer<Collider>.Instance);

            foreach (Rigidbody rb in bodies)
            {
                float r = Math.Abs(rb.m_InertiaRadius);
                rb.m_InvInertia = r > 1e-4f ? 1f / (0.4f * rb.mass * r * r) : 1f;
                rb.InternalBeginStep(dt, s_Gravity);
            }

            // Contacts of dynamic bodies' solid colliders, found before the bodies move: anything the body can
            // reach this step is a candidate, and its velocity is limited so that it stops at the surface.
            int count = cols.Count;
            var min = new Vector3[count];
            var max = new Vector3[count];
            var dyn = new bool[count];
            var reach = new float[count];
            for (int i = 0; i < count; i++)
            {
                cols[i].WorldAabb(out min[i], out max[i]);
                dyn[i] = body[i] != null && body[i].IsDynamic;
                reach[i] = dyn[i] ? body[i].velocity.magnitude * dt : 0f;
            }
            var candidates = new List<Pair>();
            for (int i = 0; i < count; i++)
            {
                if (!dyn[i] || cols[i].isTrigger) continue;
                Rigidbody ba = body[i];
                for (int j = 0; j < count; j++)
                {
                    Rigidbody bb = body[j];
                    if (j == i || cols[j].isTrigger || ReferenceEquals(ba, bb) || (dyn[j] && j < i)) continue; // dynamic pairs once
                    float margin = ContactSkin + reach[i] + reach[j];
                    if (!AabbNear(min[i], max[i], min[j], max[j], margin)) continue;
                    Pair p = Touch(cols[i], cols[j]);
                    if (p.separation >= margin) continue;
                    p.ba = ba; p.bb = bb;
                    p.relativeVelocity = (bb != null ? bb.m_PreContactVelocity : Vector3.zero) - ba.m_PreContactVelocity;
                    p.gap = p.separation;
                    Resolve(p, dt);
                    candidates.Add(p);
                    cols[i].WorldAabb(out min[i], out max[i]);
                    if (dyn[j]) cols[j].WorldAabb(out min[j], out max[j]);
                }
            }
            foreach (Pair p in candidates) Resolve(p, dt); // a second pass for bodies touching several things
            var contacts = new List<Pair>();
            foreach (Pair p in candidates) if (p.separation < ContactSkin || p.impulse > 0f) contacts.Add(p);
            foreach (Rigidbody rb in bodies) rb.InternalEndStep(dt);
            for (int i = 0; i < count; i++) if (dyn[i]) cols[i].WorldAabb(out min[i], out max[i]);

            // Trigger overlaps, where the bodies ended: one side a trigger, at least one side with a body.
            var triggers = new List<Pair>();
            for (int i = 0; i < count; i++)
            {
                if (body[i] == null) continue;
                for (int j = 0; j < count; j++)
                {
                    if (j == i || (!cols[i].isTrigger && !cols[j].isTrigger) || ReferenceEquals(body[i], body[j])) continue;
                    if (body[j] != null && j < i) continue; // pairs of two bodies once
                    if (!AabbNear(min[i], max[i], min[j], max[j], 0f)) continue;
                    Pair p = Touch(cols[i], cols[j]);
                    if (p.separation >= 0f) continue;
                    p.ba = body[i]; p.bb = body[j];
                    triggers.Add(p);
                }
            }

            // Messages: triggers first, then collisions; leaving pairs last.
            List<Pair> oldTriggers = s_Triggers, oldContacts = s_Contacts;
            s_Triggers = triggers; s_Contacts = contacts;
            var cmp = new PairKey();
            var oldT = new HashSet<Pair>(oldTriggers, cmp);
            var oldC = new HashSet<Pair>(oldContacts, cmp);
            foreach (Pair p in triggers) SendTrigger(p, oldT.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (Pair p in contacts) SendCollision(p, oldC.Contains(p) ? "OnCollisionStay" : "OnCollisionEnter");
            var newT = new HashSet<Pair>(triggers, cmp);
            var newC = new HashSet<Pair>(contacts, cmp);
            // Unity sends no trigger exit when a collider is disabled, deactivated or destroyed inside the trigger.
            foreach (Pair p in oldTriggers)
                if (!newT.Contains(p) && live.Contains(p.a) && live.Contains(p.b)) SendTrigger(p, "OnTriggerExit");
            foreach (Pair p in oldContacts)
                if (!newC.Contains(p) && p.a != null && p.b != null) SendCollision(p, "OnCollisionExit");
        }

        // Contact or overlap between two colliders: the normal points from b towards a.
        static Pair Touch(Collider a, Collider b)
        {
            var p = new Pair { a = a, b = b };
            Vector3 c; float r;
            if (a.IsSphere(out c, out r))
            {
                b.SphereContact(c, r, out p.normal, out p.separation, out p.point);
            }
            else if (b.IsSphere(out c, out r))
            {
                a.SphereContact(c, r, out p.normal, out p.separation, out p.point);
                p.normal = -p.normal;
            }
            else
            {
                // Any other pair: world boxes, out along the axis of least overlap (a negative overlap is a gap).
                Vector3 amin, amax, bmin, bmax;
                a.WorldAabb(out amin, out amax);
                b.WorldAabb(out bmin, out bmax);
                int axis = 0;
                float least = float.MaxValue;
                for (int k = 0; k < 3; k++)
                {
                    float overlap = Math.Min(amax[k], bmax[k]) - Math.Max(amin[k], bmin[k]);
                    if (overlap < least) { least = overlap; axis = k; }
                }
                Vector3 n = Vector3.zero;
                n[axis] = amin[axis] + amax[axis] >= bmin[axis] + bmax[axis] ? 1f : -1f;
                p.normal = n;
                p.separation = -least;
                p.point = (Vector3.Max(amin, bmin) + Vector3.Min(amax, bmax)) * 0.5f;
            }
            return p;
        }

        // Push the dynamic body a (and b if dynamic) out of b, remove the approach velocity (a gap may still
        // close), and apply friction that brings the contact points to the same speed: a sphere ends up rolling,
        // and a kinematic surface pushes and carries what lies on it.
        static void Resolve(Pair p, float dt)
        {
            Rigidbody a = p.ba, b = p.bb;
            bool bDyn = b != null && b.IsDynamic;
            float invA = 1f / a.mass, invB = bDyn ? 1f / b.mass : 0f;
            Vector3 n = p.normal;
            if (p.gap < 0f)
            {
                float share = invA / (invA + invB);
                a.transform.position = a.transform.position + n * (-p.gap * share);
                if (bDyn) b.transform.position = b.transform.position - n * (-p.gap * (1f - share));
                p.gap = 0f;
            }

            Vector3 rA = p.point - a.transform.position;
            Vector3 rB = b != null ? p.point - b.transform.position : Vector3.zero;
            Vector3 rel = a.PointVelocity(p.point) - (b != null ? b.PointVelocity(p.point) : Vector3.zero);
            float vn = Vector3.Dot(rel, n);
            float target = Math.Max(vn, -p.gap / dt);
            float e = Bounciness(p.a, p.b);
            if (target > vn && e > 0f && -vn > BounceThreshold) target = -e * vn;
            float jn = (target - vn) / (invA + invB);
            if (jn <= 0f) return;
            p.impulse += jn;
            a.ApplyContactChange(n * (jn * invA), Vector3.zero);
            if (bDyn) b.ApplyContactChange(n * (-jn * invB), Vector3.zero);

            // Friction impulse against the sliding of the contact points, at most mu times the normal impulse.
            rel = a.PointVelocity(p.point) - (b != null ? b.PointVelocity(p.point) : Vector3.zero);
            Vector3 slip = rel - n * Vector3.Dot(rel, n);
            float slipSpeed = slip.magnitude;
            if (slipSpeed < 1e-6f) return;
            float angA = RollsOnContacts(p.a) ? a.m_InvInertia * rA.sqrMagnitude : 0f;
            float angB = bDyn && RollsOnContacts(p.b) ? b.m_InvInertia * rB.sqrMagnitude : 0f;
            float jt = Math.Min(slipSpeed / (invA + invB + angA + angB), Friction(p.a, p.b) * jn);
            Vector3 J = slip * (-jt / slipSpeed);
            a.ApplyContactChange(J * invA, angA > 0f ? Vector3.Cross(rA, J) * a.m_InvInertia : Vector3.zero);
            if (bDyn) b.ApplyContactChange(J * -invB, angB > 0f ? Vector3.Cross(rB, J) * -b.m_InvInertia : Vector3.zero);
        }

        // Only spheres spin from contacts (boxes are kept upright as world boxes).
        static bool RollsOnContacts(Collider c) { Vector3 v; float r; return c.IsSphere(out v, out r); }

        static float Friction(Collider a, Collider b)
        {
            return ((a.sharedMaterial != null ? a.sharedMaterial.dynamicFriction : 0.6f) + (b.sharedMaterial != null ? b.sharedMaterial.dynamicFriction : 0.6f)) * 0.5f;
        }

        static float Bounciness(Collider a, Collider b)
        {
            return ((a.sharedMaterial != null ? a.sharedMaterial.bounciness : 0f) + (b.sharedMaterial != null ? b.sharedMaterial.bounciness : 0f)) * 0.5f;
        }

        static bool AabbNear(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, float margin)
        {
            return amin.x <= bmax.x + margin && bmin.x <= amax.x + margin
                && amin.y <= bmax.y + margin && bmin.y <= amax.y + margin
                && amin.z <= bmax.z + margin && bmin.z <= amax.z + margin;
        }

        // Each side's collider object, and its body's object if different, hears about the other collider.
        static void SendTrigger(Pair p, string message)
        {
            Send(p.a, p.ba, message, p.b);
            Send(p.b, p.bb, message, p.a);
        }

        static void SendCollision(Pair p, string message)
        {
            Send(p.a, p.ba, message, MakeCollision(p.b, p.bb, p.a, p.relativeVelocity, p.point, p.normal, p.separation));
            Send(p.b, p.bb, message, MakeCollision(p.a, p.ba, p.b, -p.relativeVelocity, p.point, -p.normal, p.separation));
        }

        static Collision MakeCollision(Collider other, Rigidbody otherBody, Collider self, Vector3 relativeVelocity, Vector3 point, Vector3 normal, float separation)
        {
            var cp = new ContactPoint { m_Point = point, m_Normal = normal, m_ThisCollider = self, m_OtherCollider = other, m_Separation = separation };
            return new Collision { m_Collider = other, m_Rigidbody = otherBody, m_RelativeVelocity = relativeVelocity, m_Contacts = new[] { cp } };
        }

        static void Send(Collider self, Rigidbody selfBody, string message, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            if (go != null && go.activeInHierarchy) go.SendMessageInternal(message, arg, MessagesOnlyToEnabled);
            if (selfBody != null)
            {
                GameObject bgo = selfBody.gameObject;
                if (bgo != null && bgo.activeInHierarchy && !ReferenceEquals(bgo, go)) bgo.SendMessageInternal(message, arg, MessagesOnlyToEnabled);
            }
        }

        sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
        {
            public static readonly ReferenceComparer<T> Instance = new ReferenceComparer<T>();
            public bool Equals(T x, T y) { return ReferenceEquals(x, y); }
            public int GetHashCode(T o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
