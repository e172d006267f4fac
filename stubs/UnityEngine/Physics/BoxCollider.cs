// Stand-in of UnityEngine.BoxCollider for running the game without the engine: an oriented box.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        Vector3 WorldHalf { get { return Abs(Vector3.Scale(m_Size, transform.lossyScale)) * 0.5f; } }

        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(m_Center), e = Extents(transform.rotation, WorldHalf);
            min = c - e; max = c + e;
        }

        /// <summary>
        /// Unlike Unity, only a sphere meets this rotated box; Physics pairs it with other shapes
        /// through its axis-aligned world box.
        /// </summary>
        internal override void SphereContact(Vector3 c, float r, out Vector3 n, out float sep, out Vector3 point)
        {
            BoxContact(transform.TransformPoint(m_Center), transform.rotation, WorldHalf, c, r, out n, out sep, out point);
        }
    }
}
