// Stand-in of UnityEngine.Mesh for running the game without the engine: plain vertex data, no GPU.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // Holds vertices, normals, uv and one index list per submesh. Arrays handed out are copies, as in Unity.
    public sealed partial class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        Bounds m_Bounds;
        // The MeshFilter that made this mesh as its own copy (see MeshFilter.mesh).
        internal MeshFilter m_Owner;

        public Mesh() { }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
            set { m_SubMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed getting triangles. Submesh index is out of bounds."); return new int[0]; }
            return Copy(m_SubMeshes[submesh]);
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

        // Every instance's vertices go in, moved by its matrix (normals by the inverse transpose);
        // the chosen submesh's indices follow, all in one submesh or one submesh per instance.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // This stub combines only vertices, normals, uv and indices. Unity's CombineMeshes
            // also carries the other vertex channels of the source meshes, such as tangents and
            // colours.
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>();
            var subs = new List<int[]>(); var merged = new List<int>();
            bool anyNormals = false, anyUv = false;
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                anyNormals |= m.m_Normals.Length > 0; anyUv |= m.m_Uv.Length > 0;
            }
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) { Debug.LogError("Combine mesh instance is null."); continue; }
                int offset = verts.Count;
                Matrix4x4 mat = ci.transform;
                for (int i = 0; i < m.m_Vertices.Length; i++)
                {
                    verts.Add(useMatrices ? RenderMath.MulPoint(mat, m.m_Vertices[i]) : m.m_Vertices[i]);
                    if (anyNormals)
                    {
                        Vector3 nv = i < m.m_Normals.Length ? m.m_Normals[i] : Vector3.zero;
                        norms.Add(useMatrices ? RenderMath.MulNormal(mat, nv).normalized : nv);
                    }
                    if (anyUv) uvs.Add(i < m.m_Uv.Length ? m.m_Uv[i] : Vector2.zero);
                }
                int[] src = ci.subMeshIndex >= 0 && ci.subMeshIndex < m.m_SubMeshes.Count ? m.m_SubMeshes[ci.subMeshIndex] : new int[0];
                var idx = new int[src.Length];
                for (int i = 0; i < src.Length; i++) idx[i] = src[i] + offset;
                if (mergeSubMeshes) merged.AddRange(idx); else subs.Add(idx);
            }
            m_Vertices = verts.ToArray();
            m_Normals = norms.ToArray();
            m_Uv = uvs.ToArray();
            m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
            if (m_SubMeshes.Count == 0) m_SubMeshes.Add(new int[0]);
            RecalculateBounds();
        }

        // A full copy (used by MeshFilter.mesh); Unity names it "<name> Instance".
        internal Mesh InternalCopy()
        {
            var c = new Mesh();
            c.name = name + " Instance";
            c.m_Vertices = Copy(m_Vertices); c.m_Normals = Copy(m_Normals); c.m_Uv = Copy(m_Uv);
            c.m_SubMeshes = new List<int[]>();
            foreach (var s in m_SubMeshes) c.m_SubMeshes.Add(Copy(s));
            c.m_Bounds = m_Bounds;
            return c;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
    }
}
