// Stand-in engine internals (UnityEngine): unit meshes and components of GameObject.CreatePrimitive.
using System.Collections.Generic;

namespace UnityEngine;

internal static class PrimitiveMesh
{
    internal static void AddTo(GameObject g, PrimitiveType type)
    {
        var mesh = Create(type);
        g.AddComponent<MeshFilter>().sharedMesh = mesh;
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material", color = Color.white };
        switch (type)
        {
            case PrimitiveType.Cube: g.AddComponent<BoxCollider>().size = Vector3.one; break;
            case PrimitiveType.Sphere: g.AddComponent<SphereCollider>().radius = 0.5f; break;
        }
    }

    static Mesh Create(PrimitiveType type)
    {
        var v = new List<Vector3>();
        var tris = new List<int>();
        switch (type)
        {
            case PrimitiveType.Cube:
                foreach (var n in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
                    Grid(v, tris, 1, 1f, new Vector3(n.y, n.z, n.x), n, n * 0.5f);
                break;
            default:
                // The sphere's profile (radius, y) from top to bottom, revolved around Y.
                var profile = new List<Vector2>();
                for (int i = 0; i <= 16; i++)
                {
                    float a = Mathf.PI * i / 16;
                    profile.Add(new Vector2(0.5f * Mathf.Sin(a), 0.5f * Mathf.Cos(a)));
                }
                Lathe(v, tris, profile, 24);
                break;
        }
        // Only vertices and triangles are set, so these meshes have no normals or UVs, unlike
        // Unity's built-in primitive meshes, which carry both.
        var mesh = new Mesh { name = type.ToString() };
        mesh.vertices = v.ToArray();
        mesh.triangles = tris.ToArray();
        return mesh;
    }

    // cells x cells quads of the given size, facing normal (v x u = normal), centred at offset.
    static void Grid(List<Vector3> v, List<int> tris, int cells, float size, Vector3 u, Vector3 normal, Vector3 offset)
    {
        var w = Vector3.Cross(u, normal);
        int b = v.Count;
        for (int j = 0; j <= cells; j++)
            for (int i = 0; i <= cells; i++)
                v.Add(offset + u * (size * ((float)i / cells - 0.5f)) + w * (size * ((float)j / cells - 0.5f)));
        for (int j = 0; j < cells; j++)
            for (int i = 0; i < cells; i++)
            {
                int q0 = b + j * (cells + 1) + i, q1 = q0 + 1, q2 = q0 + cells + 1, q3 = q2 + 1;
                tris.AddRange(new[] { q0, q3, q1, q3, q0, q2 });
            }
    }

    static void Lathe(List<Vector3> v, List<int> tris, List<Vector2> profile, int segments)
    {
        int b = v.Count, ring = segments + 1;
        foreach (var p in profile)
            for (int s = 0; s <= segments; s++)
            {
                float a = 2 * Mathf.PI * s / segments;
                v.Add(new Vector3(p.x * Mathf.Cos(a), p.y, p.x * Mathf.Sin(a)));
            }
        for (int i = 0; i + 1 < profile.Count; i++)
            for (int s = 0; s < segments; s++)
            {
                int a = b + i * ring + s, c = a + ring;
                tris.AddRange(new[] { a, a + 1, c, a + 1, c + 1, c });
            }
    }
}
