// Stand-in for Scene (UnityEngine.SceneManagement): handle to a loaded scene and its root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal sealed class Rec
    {
        internal string name;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    internal Rec rec;

    public string name => rec?.name;
    public int rootCount => rec?.roots.Count ?? 0;
    public GameObject[] GetRootGameObjects() => rec?.roots.ToArray() ?? new GameObject[0];
}
