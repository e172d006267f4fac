// Stand-in of UnityEngine.Collider for running the game without the engine: plain world shapes that Physics tests.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;
        PhysicMaterial m_SharedMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public PhysicMaterial sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World-space box around the collider.
        public Bounds bounds
        {
            get { Vector3 min, max; WorldAabb(out min, out max); return new Bounds((min + max) * 0.5f, max - min); }
        }

        internal virtual bool HasShape { get { return true; } }
        internal virtual void WorldAabb(out Vector3 min, out Vector3 max) { min = max = transform.position; }
        internal virtual bool IsSphere(out Vector3 centre, out float radius) { centre = Vector3.zero; radius = 0f; return false; }

        // The sphere (c, r) against this collider: n points from this collider towards the sphere, sep is the
        // gap between the surfaces (negative when they overlap), point lies on this collider's surface.
        // By default the collider is its world box.
        internal virtual void SphereContact(Vector3 c, float r, out Vector3 n, out float sep, out Vector3 point)
        {
            Vector3 min, max;
            WorldAabb(out min, out max);
            BoxContact((min + max) * 0.5f, Quaternion.identity, (max - min) * 0.5f, c, r, out n, out sep, out point);
        }

        internal static void BoxContact(Vector3 wc, Quaternion rot, Vector3 half, Vector3 c, float r, out Vector3 n, out float sep, out Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rot) * (c - wc);
            Vector3 q = new Vector3(Clamp(local.x, half.x), Clamp(local.y, half.y), Clamp(local.z, half.z));
            Vector3 d = local - q;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                n = rot * (d / dist);
                sep = dist - r;
                point = wc + rot * q;
                return;
            }
            // Centre inside the box: out through the nearest face.
            int axis = 0;
            float best = half.x - Math.Abs(local.x);
            if (half.y - Math.Abs(local.y) < best) { axis = 1; best = half.y - Math.Abs(local.y); }
            if (half.z - Math.Abs(local.z) < best) { axis = 2; best = half.z - Math.Abs(local.z); }
            float sign = local[axis] >= 0f ? 1f : -1f;
            Vector3 ln = Vector3.zero;
            ln[axis] = sign;
            q[axis] = sign * half[axis];
            n = rot * ln;
            sep = -best - r;
            point = wc + rot * q;
        }

        internal static void SphereSphere(Vector3 wc, float wr, Vector3 c, float r, out Vector3 n, out float sep, out Vector3 point)
        {
            Vector3 d = c - wc;
            float dist = d.magnitude;
            n = dist > 1e-6f ? d / dist : Vector3.up;
            sep = dist - wr - r;
            point = wc + n * wr;
        }

        // World half-extents of a box with the given rotation and half size.
        internal static Vector3 Extents(Quaternion rot, Vector3 half)
        {
            return Abs(rot * new Vector3(half.x, 0f, 0f)) + Abs(rot * new Vector3(0f, half.y, 0f)) + Abs(rot * new Vector3(0f, 0f, half.z));
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
        internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
        static float Clamp(float v, float h) { return v < -h ? -h : (v > h ? h : v); }
    }
}
