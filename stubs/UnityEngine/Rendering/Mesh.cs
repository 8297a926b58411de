// Stand-in for Mesh (UnityEngine): vertex data, submesh triangles, bounds, normals, combining, primitive meshes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        // Arrays are never changed in place (setters copy), so copies of a mesh may share them.
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[][] m_SubMeshes = new int[0][];

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }

        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }

        // All submeshes' triangles in order; setting makes a single submesh.
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(s => s).ToArray();
            set => m_SubMeshes = new[] { (int[])value.Clone() };
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Length;
            set
            {
                int old = m_SubMeshes.Length;
                Array.Resize(ref m_SubMeshes, value);
                for (int i = old; i < value; i++) m_SubMeshes[i] = new int[0];
            }
        }

        public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh) => m_SubMeshes[submesh] = (int[])triangles.Clone();

        public void RecalculateBounds() => bounds = BoundsOf(m_Vertices);

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (int[] t in m_SubMeshes)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = m_Vertices[t[i]];
                    Vector3 f = Vector3.Cross(m_Vertices[t[i + 1]] - a, m_Vertices[t[i + 2]] - a);
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var vs = new List<Vector3>();
            var ns = new List<Vector3>();
            var uvs = new List<Vector2>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            bool hasNormals = true, hasUv = true;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = vs.Count;
                Matrix4x4 mx = ci.transform;
                vs.AddRange(useMatrices ? m.m_Vertices.Select(p => mx.MultiplyPoint3x4(p)) : m.m_Vertices);
                hasNormals &= m.m_Normals.Length == m.m_Vertices.Length;
                if (hasNormals) ns.AddRange(useMatrices ? m.m_Normals.Select(p => mx.MultiplyVector(p).normalized) : m.m_Normals);
                hasUv &= m.m_Uv.Length == m.m_Vertices.Length;
                if (hasUv) uvs.AddRange(m.m_Uv);
                int[] tris = ci.subMeshIndex < m.m_SubMeshes.Length ? m.m_SubMeshes[ci.subMeshIndex] : new int[0];
                int[] shifted = tris.Select(i => i + offset).ToArray();
                if (mergeSubMeshes) merged.AddRange(shifted);
                else subs.Add(shifted);
            }
            m_Vertices = vs.ToArray();
            m_Normals = hasNormals ? ns.ToArray() : new Vector3[0];
            m_Uv = hasUv ? uvs.ToArray() : new Vector2[0];
            m_SubMeshes = mergeSubMeshes ? new[] { merged.ToArray() } : subs.ToArray();
            RecalculateBounds();
        }

        // The per-filter instance MeshFilter.mesh makes (Unity names it "<name> Instance").
        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance", m_Vertices = m_Vertices, m_Normals = m_Normals, m_Uv = m_Uv,
            m_SubMeshes = (int[][])m_SubMeshes.Clone(), bounds = bounds
        };

        internal static Bounds BoundsOf(IList<Vector3> points)
        {
            var b = new Bounds(points.Count > 0 ? points[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 p in points) b.Encapsulate(p);
            return b;
        }

        // Unit meshes for GameObject.CreatePrimitive, sized and wound like Unity's built-ins.
        internal static Mesh CreatePrimitiveMesh(PrimitiveType type)
        {
            var v = new List<Vector3>();
            var uv = new List<Vector2>();
            var t = new List<int>();
            const float Tau = 2f * MathF.PI;
            switch (type)
            {
                case PrimitiveType.Cube:
                    foreach (Vector3 n in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
                    {
                        Vector3 a = n.x != 0 ? Vector3.forward : Vector3.right, b = Vector3.Cross(a, n);
                        Grid(v, uv, t, 1, 1, (s, r) => n * 0.5f + a * (s - 0.5f) + b * (r - 0.5f));
                    }
                    break;
                case PrimitiveType.Sphere:
                    Grid(v, uv, t, 12, 8, (s, r) => new Vector3(MathF.Sin(MathF.PI * r) * MathF.Cos(Tau * s), -MathF.Cos(MathF.PI * r), MathF.Sin(MathF.PI * r) * MathF.Sin(Tau * s)) * 0.5f);
                    break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder:
                    Grid(v, uv, t, 12, 1, (s, r) => new Vector3(0.5f * MathF.Cos(Tau * s), 2f * r - 1f, 0.5f * MathF.Sin(Tau * s)));
                    Grid(v, uv, t, 12, 1, (s, r) => new Vector3(0.5f * r * MathF.Cos(-Tau * s), 1f, 0.5f * r * MathF.Sin(-Tau * s)));
                    Grid(v, uv, t, 12, 1, (s, r) => new Vector3(0.5f * r * MathF.Cos(Tau * s), -1f, 0.5f * r * MathF.Sin(Tau * s)));
                    break;
                case PrimitiveType.Plane:
                    Grid(v, uv, t, 10, 10, (s, r) => new Vector3(10f * s - 5f, 0f, 10f * r - 5f));
                    break;
                case PrimitiveType.Quad:
                    Grid(v, uv, t, 1, 1, (s, r) => new Vector3(s - 0.5f, r - 0.5f, 0f));
                    break;
            }
            var mesh = new Mesh { name = type.ToString(), m_Vertices = v.ToArray(), m_Uv = uv.ToArray(), m_SubMeshes = new[] { t.ToArray() } };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        // (nu+1)x(nv+1) vertices at f(s, r), s and r in 0..1; faces point along Cross(df/dr, df/ds),
        // i.e. they are clockwise seen from that side, as Unity wants for front faces.
        static void Grid(List<Vector3> v, List<Vector2> uv, List<int> t, int nu, int nv, Func<float, float, Vector3> f)
        {
            int o = v.Count;
            for (int j = 0; j <= nv; j++)
                for (int i = 0; i <= nu; i++)
                {
                    float s = (float)i / nu, r = (float)j / nv;
                    v.Add(f(s, r));
                    uv.Add(new Vector2(s, r));
                }
            for (int j = 0; j < nv; j++)
                for (int i = 0; i < nu; i++)
                {
                    int a = o + j * (nu + 1) + i, c = a + nu + 1;
                    t.AddRange(new[] { a, c + 1, a + 1, a, c, c + 1 });
                }
        }
    }
}
