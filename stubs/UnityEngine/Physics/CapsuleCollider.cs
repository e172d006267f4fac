// Stand-in of UnityEngine.CapsuleCollider for running the game without the engine: a segment with a radius.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        float m_Radius = 0.5f;
        float m_Height = 1f;
        int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        // 0, 1, 2: the X, Y or Z axis.
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        void Segment(out Vector3 p0, out Vector3 p1, out float r)
        {
            Vector3 s = Abs(transform.lossyScale);
            int d = m_Direction < 0 || m_Direction > 2 ? 1 : m_Direction;
            Vector3 axis = Vector3.zero;
            axis[d] = 1f;
            r = m_Radius * Math.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
            float half = Math.Max(0f, m_Height * s[d] * 0.5f - r);
            Vector3 c = transform.TransformPoint(m_Center), a = transform.rotation * axis * half;
            p0 = c - a; p1 = c + a;
        }

        /// <summary>
        /// Unlike Unity, a capsule meets colliders other than spheres only as this axis-aligned
        /// box, because Physics calls SphereContact only when the other side is a sphere.
        /// </summary>
        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            Vector3 p0, p1; float r;
            Segment(out p0, out p1, out r);
            Vector3 e = new Vector3(r, r, r);
            min = Vector3.Min(p0, p1) - e; max = Vector3.Max(p0, p1) + e;
        }

        internal override void SphereContact(Vector3 c, float r, out Vector3 n, out float sep, out Vector3 point)
        {
            Vector3 p0, p1; float cr;
            Segment(out p0, out p1, out cr);
            Vector3 ab = p1 - p0;
            float len2 = ab.sqrMagnitude;
            float t = len2 > 1e-12f ? Vector3.Dot(c - p0, ab) / len2 : 0f;
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            SphereSphere(p0 + ab * t, cr, c, r, out n, out sep, out point);
        }
    }
}
