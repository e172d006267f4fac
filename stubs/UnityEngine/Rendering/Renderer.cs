// Stand-in of UnityEngine.Renderer, MeshRenderer and MeshFilter for running the game without the engine: state only, no drawing.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    // Arrays held here are replaced, never written in place, so a field-by-field copy (Instantiate) stays independent.
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        bool m_ReceiveShadows = true;
        int m_SortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { var a = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone(); a[0] = value; m_Materials = a; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The first material, made this renderer's own copy on first access (as Unity).
        public Material material
        {
            get { if (m_Materials.Length == 0) return null; var own = Own(m_Materials[0]); if (!ReferenceEquals(own, m_Materials[0])) sharedMaterial = own; return own; }
            set { sharedMaterial = value; }
        }

        // All materials, each made this renderer's own copy on first access.
        public Material[] materials
        {
            get { var a = (Material[])m_Materials.Clone(); for (int i = 0; i < a.Length; i++) a[i] = Own(a[i]); m_Materials = a; return (Material[])a.Clone(); }
            set { sharedMaterials = value; }
        }

        Material Own(Material m)
        {
            if (m == null || ReferenceEquals(m.m_Owner, this)) return m;
            var copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.m_Owner = this;
            return copy;
        }

        // World-space box of what the renderer draws.
        public Bounds bounds { get { return InternalWorldBounds(); } }

        internal virtual Bounds InternalWorldBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            Mesh m = f != null ? f.sharedMesh : null;
            if (m == null) return new Bounds(transform.position, Vector3.zero);
            return RenderMath.WorldBox(transform.localToWorldMatrix, m.bounds);
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // First access makes a copy of the shared mesh owned by this filter (an empty mesh when none);
        // from then on mesh and sharedMesh both return it.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Mesh.m_Owner = this; }
                else if (!ReferenceEquals(m_Mesh.m_Owner, this)) { m_Mesh = m_Mesh.InternalCopy(); m_Mesh.m_Owner = this; }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    internal static class RenderMath
    {
        public static Vector3 MulPoint(Matrix4x4 m, Vector3 p)
        {
            return new Vector3(m.m00 * p.x + m.m01 * p.y + m.m02 * p.z + m.m03,
                               m.m10 * p.x + m.m11 * p.y + m.m12 * p.z + m.m13,
                               m.m20 * p.x + m.m21 * p.y + m.m22 * p.z + m.m23);
        }

        // Normal through the inverse transpose of the 3x3 part (its cofactor matrix; the scale is dropped by normalising).
        public static Vector3 MulNormal(Matrix4x4 m, Vector3 n)
        {
            float c00 = m.m11 * m.m22 - m.m12 * m.m21, c01 = m.m12 * m.m20 - m.m10 * m.m22, c02 = m.m10 * m.m21 - m.m11 * m.m20;
            float c10 = m.m02 * m.m21 - m.m01 * m.m22, c11 = m.m00 * m.m22 - m.m02 * m.m20, c12 = m.m01 * m.m20 - m.m00 * m.m21;
            float c20 = m.m01 * m.m12 - m.m02 * m.m11, c21 = m.m02 * m.m10 - m.m00 * m.m12, c22 = m.m00 * m.m11 - m.m01 * m.m10;
            float det = m.m00 * c00 + m.m01 * c01 + m.m02 * c02;
            var r = new Vector3(c00 * n.x + c01 * n.y + c02 * n.z, c10 * n.x + c11 * n.y + c12 * n.z, c20 * n.x + c21 * n.y + c22 * n.z);
            return det < 0 ? -r : r;
        }

        // Axis-aligned box around the 8 corners of a local box moved by a matrix.
        public static Bounds WorldBox(Matrix4x4 m, Bounds local)
        {
            Vector3 c = local.center, e = local.extents, min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                var p = MulPoint(m, new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z)));
                if (i == 0) { min = p; max = p; } else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
