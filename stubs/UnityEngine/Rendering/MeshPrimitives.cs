// Stand-in of Unity's built-in primitive meshes (used by GameObject.CreatePrimitive): plain approximations.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Mesh
    {
        internal static Mesh InternalPrimitive(PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.Cube: return Cube();
                case PrimitiveType.Quad: return Quad();
                case PrimitiveType.Plane: return Plane();
                case PrimitiveType.Sphere: return Revolved("Sphere", 0f);
                case PrimitiveType.Capsule: return Revolved("Capsule", 0.5f);
                default: return Cylinder();
            }
        }

        // Unity's 24-vertex unit cube: 4 vertices per face, per-face normals, uv 0..1, 12 triangles.
        static Mesh Cube()
        {
            const float h = 0.5f;
            var v = new[] {
                new Vector3(h,-h,h), new Vector3(-h,-h,h), new Vector3(h,h,h), new Vector3(-h,h,h),
                new Vector3(h,h,-h), new Vector3(-h,h,-h), new Vector3(h,-h,-h), new Vector3(-h,-h,-h),
                new Vector3(h,h,h), new Vector3(-h,h,h), new Vector3(h,h,-h), new Vector3(-h,h,-h),
                new Vector3(h,-h,-h), new Vector3(h,-h,h), new Vector3(-h,-h,h), new Vector3(-h,-h,-h),
                new Vector3(-h,-h,h), new Vector3(-h,h,h), new Vector3(-h,h,-h), new Vector3(-h,-h,-h),
                new Vector3(h,-h,-h), new Vector3(h,h,-h), new Vector3(h,h,h), new Vector3(h,-h,h) };
            Vector3 f = Vector3.forward, b = Vector3.back, u = Vector3.up, d = Vector3.down, l = Vector3.left, r = Vector3.right;
            var n = new[] { f, f, f, f, u, u, b, b, u, u, b, b, d, d, d, d, l, l, l, l, r, r, r, r };
            var uv = new[] {
                new Vector2(0,0), new Vector2(1,0), new Vector2(0,1), new Vector2(1,1),
                new Vector2(0,1), new Vector2(1,1), new Vector2(0,1), new Vector2(1,1),
                new Vector2(0,0), new Vector2(1,0), new Vector2(0,0), new Vector2(1,0),
                new Vector2(0,0), new Vector2(0,1), new Vector2(1,1), new Vector2(1,0),
                new Vector2(0,0), new Vector2(0,1), new Vector2(1,1), new Vector2(1,0),
                new Vector2(0,0), new Vector2(0,1), new Vector2(1,1), new Vector2(1,0) };
            var t = new[] { 0,2,3, 0,3,1, 8,4,5, 8,5,9, 10,6,7, 10,7,11, 12,13,14, 12,14,15, 16,17,18, 16,18,19, 20,21,22, 20,22,23 };
            return Make("Cube", v, n, uv, t);
        }

        // 1x1 in the XY plane, facing -z.
        static Mesh Quad()
        {
            var v = new[] { new Vector3(-0.5f,-0.5f,0), new Vector3(0.5f,-0.5f,0), new Vector3(-0.5f,0.5f,0), new Vector3(0.5f,0.5f,0) };
            var n = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
            var uv = new[] { new Vector2(0,0), new Vector2(1,0), new Vector2(0,1), new Vector2(1,1) };
            return Make("Quad", v, n, uv, new[] { 0,3,1, 3,0,2 });
        }

        // 10x10 units in the XZ plane, 11x11 vertices, facing +y.
        static Mesh Plane()
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            for (int j = 0; j <= 10; j++)
                for (int i = 0; i <= 10; i++) { v.Add(new Vector3(i - 5, 0, j - 5)); n.Add(Vector3.up); uv.Add(new Vector2(i / 10f, j / 10f)); }
            for (int j = 0; j < 10; j++)
                for (int i = 0; i < 10; i++)
                {
                    int a = j * 11 + i, b = a + 1, c = a + 11, d = c + 1;
                    t.AddRange(new[] { a, c, b, b, c, d });
                }
            return Make("Plane", v.ToArray(), n.ToArray(), uv.ToArray(), t.ToArray());
        }

        // Sphere of radius .5 (stretch 0) or capsule of height 2 and radius .5 (hemispheres moved by ±stretch).
        static Mesh Revolved(string name, float stretch)
        {
            // The sphere, capsule and cylinder built here have their own vertex and triangle
            // counts and layout, not those of Unity's built-in meshes. Code that counts or indexes
            // their vertices can therefore get other results than in Unity.
            const int rings = 16, segs = 24;
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            var rows = new List<KeyValuePair<float, float>>(); // (theta, y offset)
            for (int i = 0; i <= rings / 2; i++) rows.Add(new KeyValuePair<float, float>(Mathf.PI * i / rings, stretch));
            for (int i = rings / 2 + (stretch > 0 ? 0 : 1); i <= rings; i++) rows.Add(new KeyValuePair<float, float>(Mathf.PI * i / rings, -stretch));
            float height = 1f + 2f * stretch;
            foreach (var row in rows)
                for (int j = 0; j <= segs; j++)
                {
                    float th = row.Key, ph = 2f * Mathf.PI * j / segs;
                    var dir = new Vector3(Mathf.Sin(th) * Mathf.Cos(ph), Mathf.Cos(th), Mathf.Sin(th) * Mathf.Sin(ph));
                    var p = dir * 0.5f + new Vector3(0, row.Value, 0);
                    v.Add(p); n.Add(dir); uv.Add(new Vector2((float)j / segs, p.y / height + 0.5f));
                }
            for (int r = 0; r + 1 < rows.Count; r++)
                for (int j = 0; j < segs; j++)
                {
                    int a = r * (segs + 1) + j, b = a + 1, c = a + segs + 1, d = c + 1;
                    Tri(t, v, n, a, b, c); Tri(t, v, n, b, d, c);
                }
            return Make(name, v.ToArray(), n.ToArray(), uv.ToArray(), t.ToArray());
        }

        // Height 2 (y -1..1), radius .5, side and two caps.
        static Mesh Cylinder()
        {
            const int segs = 20;
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            for (int j = 0; j <= segs; j++)
            {
                float ph = 2f * Mathf.PI * j / segs;
                var dir = new Vector3(Mathf.Cos(ph), 0, Mathf.Sin(ph));
                v.Add(dir * 0.5f + Vector3.down); n.Add(dir); uv.Add(new Vector2((float)j / segs, 0));
                v.Add(dir * 0.5f + Vector3.up); n.Add(dir); uv.Add(new Vector2((float)j / segs, 1));
            }
            for (int j = 0; j < segs; j++) { int a = 2 * j; Tri(t, v, n, a, a + 1, a + 2); Tri(t, v, n, a + 1, a + 3, a + 2); }
            foreach (float y in new[] { 1f, -1f })
            {
                int centre = v.Count;
                var up = new Vector3(0, y, 0);
                v.Add(up); n.Add(up); uv.Add(new Vector2(0.5f, 0.5f));
                for (int j = 0; j < segs; j++)
                {
                    float ph = 2f * Mathf.PI * j / segs;
                    v.Add(new Vector3(Mathf.Cos(ph) * 0.5f, y, Mathf.Sin(ph) * 0.5f)); n.Add(up);
                    uv.Add(new Vector2(Mathf.Cos(ph) * 0.5f + 0.5f, Mathf.Sin(ph) * 0.5f + 0.5f));
                }
                for (int j = 0; j < segs; j++) Tri(t, v, n, centre, centre + 1 + j, centre + 1 + (j + 1) % segs);
            }
            return Make("Cylinder", v.ToArray(), n.ToArray(), uv.ToArray(), t.ToArray());
        }

        // Adds a triangle wound so that its face normal agrees with the vertex normals (Unity's winding).
        static void Tri(List<int> t, List<Vector3> v, List<Vector3> n, int a, int b, int c)
        {
            Vector3 face = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
            if (face.sqrMagnitude < 1e-12f) return;
            if (Vector3.Dot(face, n[a] + n[b] + n[c]) < 0) { int s = b; b = c; c = s; }
            t.Add(a); t.Add(b); t.Add(c);
        }

        /// <summary>
        /// This stub fills only positions, normals, one uv set and one submesh. Unity's built-in
        /// primitives also carry tangents.
        /// </summary>
        static Mesh Make(string name, Vector3[] v, Vector3[] n, Vector2[] uv, int[] t)
        {
            var m = new Mesh();
            m.name = name;
            m.m_Vertices = v; m.m_Normals = n; m.m_Uv = uv;
            m.m_SubMeshes = new List<int[]> { t };
            m.RecalculateBounds();
            return m;
        }
    }
}
