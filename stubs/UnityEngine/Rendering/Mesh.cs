// Stand-in for Mesh (UnityEngine): vertex data, submesh triangles, bounds, combining, primitive meshes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        // Arrays are never changed in place (setters copy), so copies of a mesh may share them.
        Vector3[] m_Vertices = new Vector3[0];
        int[][] m_SubMeshes = new int[0][];

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        // All submeshes' triangles in order; setting makes a single submesh.
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(s => s).ToArray();
            // Unlike Unity, this setter does not check the indices against the vertex count and
            // does not recalculate the bounds.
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

        public void RecalculateBounds() => bounds = BoundsOf(m_Vertices);

        /// <summary>
        /// Only vertex positions and triangles are combined; Unity also carries normals, UVs and
        /// other vertex data across.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var vs = new List<Vector3>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = vs.Count;
                Matrix4x4 mx = ci.transform;
                vs.AddRange(useMatrices ? m.m_Vertices.Select(p => mx.MultiplyPoint3x4(p)) : m.m_Vertices);
                int[] tris = ci.subMeshIndex < m.m_SubMeshes.Length ? m.m_SubMeshes[ci.subMeshIndex] : new int[0];
                int[] shifted = tris.Select(i => i + offset).ToArray();
                if (mergeSubMeshes) merged.AddRange(shifted);
                else subs.Add(shifted);
            }
            m_Vertices = vs.ToArray();
            m_SubMeshes = mergeSubMeshes ? new[] { merged.ToArray() } : subs.ToArray();
            RecalculateBounds();
        }

        // The per-filter instance MeshFilter.mesh makes (Unity names it "<name> Instance").
        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance", m_Vertices = m_Vertices,
            m_SubMeshes = (int[][])m_SubMeshes.Clone(), bounds = bounds
        };

        internal static Bounds BoundsOf(IList<Vector3> points)
        {
            var b = new Bounds(points.Count > 0 ? points[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 p in points) b.Encapsulate(p);
            return b;
        }
    }
}
