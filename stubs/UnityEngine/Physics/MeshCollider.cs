// Stand-in of UnityEngine.MeshCollider for running the game without the engine: the world box around its mesh.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        Mesh m_SharedMesh;
        bool m_Convex;

        // Unity fills this from the object's MeshFilter when the collider is added; the stand-in looks it up when unset.
        public Mesh sharedMesh
        {
            get
            {
                if (m_SharedMesh != null) return m_SharedMesh;
                MeshFilter mf = GetComponent<MeshFilter>();
                return mf != null ? mf.sharedMesh : null;
            }
            set { m_SharedMesh = value; }
        }

        internal override bool HasShape { get { return sharedMesh != null; } }

        internal override void WorldAabb(out Vector3 min, out Vector3 max)
        {
            Mesh mesh = sharedMesh;
            if (mesh == null) { base.WorldAabb(out min, out max); return; }
            Bounds b = mesh.bounds;
            Vector3 c = transform.TransformPoint(b.center);
            Vector3 e = Extents(transform.rotation, Abs(Vector3.Scale(b.extents, transform.lossyScale)));
            min = c - e; max = c + e;
        }
    }
}
