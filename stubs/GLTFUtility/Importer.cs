// Stand-in for the glTF importer (Siccity.GLTFUtility): reads .gltf (with its .bin and images) or .glb with SharpGLTF off the loop's thread, then builds the node hierarchy with meshes on the loop's thread; a file it can't read is logged with Debug.LogError and NO callback is called, so the caller's timeout fails the load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SharpGLTF.Schema2;
using UnityEngine;
using GMesh = SharpGLTF.Schema2.Mesh;
using Material = UnityEngine.Material;
using Mesh = UnityEngine.Mesh;

namespace Siccity.GLTFUtility
{
    public static class Importer
    {
        /// <summary>
        /// onProgress gets 0.5 once the file is read and 1 once the object is built; then onFinished
        /// gets the root (named after the file) and no animation clips. Callbacks run on the thread of
        /// the SynchronizationContext current at the call (inline when there is none).
        /// </summary>
        public static void LoadFromFileAsync(string path, ImportSettings importSettings, Action<GameObject, AnimationClip[]> onFinished, Action<float> onProgress = null)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            void Post(Action action)
            {
                if (context != null) context.Post(_ => action(), null);
                else action();
            }

            Task.Run(() =>
            {
                ModelRoot model;
                try
                {
                    model = ModelRoot.Load(path, new ReadSettings { Validation = SharpGLTF.Validation.ValidationMode.Skip });
                }
                catch (Exception e)
                {
                    Post(() => Debug.LogError("glTF import failed for " + path + ": " + e.Message));
                    return;
                }
                Post(() => onProgress?.Invoke(0.5f));
                Post(() =>
                {
                    GameObject root = new GameObject(Path.GetFileNameWithoutExtension(path));
                    try
                    {
                        Dictionary<int, (Mesh, Material)> meshes = new Dictionary<int, (Mesh, Material)>();
                        foreach (Node node in (model.DefaultScene ?? model.LogicalScenes.First()).VisualChildren)
                        {
                            BuildNode(node, root.transform, meshes);
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Object.Destroy(root);
                        Debug.LogError("glTF import failed for " + path + ": " + e.Message);
                        return;
                    }
                    onProgress?.Invoke(1f);
                    onFinished(root, new AnimationClip[0]);
                });
            });
        }

        // glTF is right-handed, Unity left-handed: X is mirrored (positions, translations), so
        // rotations become (x, -y, -z, w) and triangle winding is reversed.
        static void BuildNode(Node node, Transform parent, Dictionary<int, (Mesh, Material)> meshes)
        {
            GameObject gameObject = new GameObject(node.Name ?? "Node " + node.LogicalIndex);
            gameObject.transform.SetParent(parent, false);
            var local = node.LocalTransform.GetDecomposed();
            gameObject.transform.localPosition = new Vector3(-local.Translation.X, local.Translation.Y, local.Translation.Z);
            gameObject.transform.localRotation = new Quaternion(local.Rotation.X, -local.Rotation.Y, -local.Rotation.Z, local.Rotation.W);
            gameObject.transform.localScale = new Vector3(local.Scale.X, local.Scale.Y, local.Scale.Z);

            if (node.Mesh != null)
            {
                if (!meshes.TryGetValue(node.Mesh.LogicalIndex, out var built))
                {
                    built = meshes[node.Mesh.LogicalIndex] = BuildMesh(node.Mesh);
                }
                gameObject.AddComponent<MeshFilter>().sharedMesh = built.Item1;
                gameObject.AddComponent<MeshRenderer>().sharedMaterial = built.Item2;
            }

            foreach (Node child in node.VisualChildren)
            {
                BuildNode(child, gameObject.transform, meshes);
            }
        }

        // One mesh of every triangle primitive; the material's base colour is the first one's.
        static (Mesh, Material) BuildMesh(GMesh gltfMesh)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            Material material = new Material(Shader.Find("Standard"));
            material.color = Color.white;
            bool colored = false;
            foreach (MeshPrimitive primitive in gltfMesh.Primitives)
            {
                var positions = primitive.GetVertexAccessor("POSITION");
                if (primitive.DrawPrimitiveType < SharpGLTF.Schema2.PrimitiveType.TRIANGLES || positions == null)
                {
                    continue;
                }
                int offset = vertices.Count;
                vertices.AddRange(positions.AsVector3Array().Select(p => new Vector3(-p.X, p.Y, p.Z)));
                foreach (var (a, b, c) in primitive.GetTriangleIndices())
                {
                    triangles.Add(offset + a);
                    triangles.Add(offset + c);
                    triangles.Add(offset + b);
                }
                var baseColor = primitive.Material?.FindChannel("BaseColor");
                if (!colored && baseColor != null)
                {
                    var c4 = baseColor.Value.Parameter;
                    material.color = new Color(c4.X, c4.Y, c4.Z, c4.W);
                    colored = true;
                }
            }
            Mesh mesh = new Mesh();
            mesh.name = gltfMesh.Name ?? "Mesh " + gltfMesh.LogicalIndex;
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            return (mesh, material);
        }
    }
}
