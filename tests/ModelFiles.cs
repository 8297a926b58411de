/*
 * Writes a unit cube to disk as test input. Gltf makes a "source-<name>" folder holding a
 * four-byte textures/blank.png, a binary buffer and a .gltf file whose JSON points at that buffer,
 * and returns the .gltf path. Glb builds such a .gltf first, then loads and re-saves it through
 * SharpGLTF as a single .glb file placed directly in the folder.
 */
using System.IO;
using System.Linq;

/// <summary>
/// Writes the tests' models: a unit cube as a .gltf with its .bin and a textures/ folder, or as
/// a .glb.
/// </summary>
public static class ModelFiles
{
    public static string Gltf(string folder, string name)
    {
        string dir = Path.Combine(folder, "source-" + name);
        Directory.CreateDirectory(Path.Combine(dir, "textures"));
        File.WriteAllBytes(Path.Combine(dir, "textures", "blank.png"), new byte[] { 137, 80, 78, 71 });

        float[] vertices = { -.5f, -.5f, -.5f, .5f, -.5f, -.5f, .5f, .5f, -.5f, -.5f, .5f, -.5f,
                             -.5f, -.5f, .5f, .5f, -.5f, .5f, .5f, .5f, .5f, -.5f, .5f, .5f };
        ushort[] indices = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
                             3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
        // The buffer holds the 8 vertices first, at 3 floats × 4 bytes = 96 bytes, then the 36
        // indices at 2 bytes each = 72 bytes. The JSON's byteLength 168, its second view's
        // byteOffset 96 and its byteLength 72 all depend on this order and these counts.
        using (var bin = new BinaryWriter(File.Create(Path.Combine(dir, name + ".bin"))))
        {
            foreach (float v in vertices) bin.Write(v);
            foreach (ushort i in indices) bin.Write(i);
        }
        string json = "{\"asset\":{\"version\":\"2.0\"},\"scene\":0,\"scenes\":[{\"nodes\":[0]}],"
            + "\"nodes\":[{\"name\":\"Cube\",\"mesh\":0}],"
            + "\"meshes\":[{\"primitives\":[{\"attributes\":{\"POSITION\":0},\"indices\":1}]}],"
            + "\"buffers\":[{\"uri\":\"" + name + ".bin\",\"byteLength\":168}],"
            + "\"bufferViews\":[{\"buffer\":0,\"byteLength\":96,\"target\":34962},"
            + "{\"buffer\":0,\"byteOffset\":96,\"byteLength\":72,\"target\":34963}],"
            + "\"accessors\":[{\"bufferView\":0,\"componentType\":5126,\"count\":8,\"type\":\"VEC3\","
            + "\"min\":[-0.5,-0.5,-0.5],\"max\":[0.5,0.5,0.5]},"
            + "{\"bufferView\":1,\"componentType\":5123,\"count\":36,\"type\":\"SCALAR\"}]}";
        string path = Path.Combine(dir, name + ".gltf");
        File.WriteAllText(path, json);
        return path;
    }

    public static string Glb(string folder, string name)
    {
        // The suffix keeps the intermediate folder ("source-<name>-source") apart from a Gltf call
        // made for the same name.
        string gltf = Gltf(folder, name + "-source");
        string path = Path.Combine(folder, name + ".glb");
        SharpGLTF.Schema2.ModelRoot.Load(gltf).SaveGLB(path);
        return path;
    }
}
