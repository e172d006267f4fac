// Stand-in of UnityEngine.SphereCollider for running the game without the engine: a sphere (radius scaled by the largest scale axis).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override bool IsSphere(out Vector3 centre, out float r)
        {
            centre = transform.TransformPoint(m_Center);
            r = m_Radius * MaxAbs(transform.lossyScale);
            return true;
        }

        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            Vector3 c; float r;
            IsSphere(out c, out r);
            Vector3 e = new Vector3(r, r, r);
            min = c - e; max = c + e;
        }

        internal override void SphereContact(Vector3 c, float r, out Vector3 n, out float sep, out Vector3 point)
        {
            Vector3 wc; float wr;
            IsSphere(out wc, out wr);
            SphereSphere(wc, wr, c, r, out n, out sep, out point);
        }
    }
}
