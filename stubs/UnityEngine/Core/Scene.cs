// Stand-in for Scene (UnityEngine.SceneManagement): handle to a loaded scene and its root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal sealed class Rec
    {
        internal string name;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    internal Rec rec;

    public string name => rec?.name;
    public bool isLoaded => rec != null && rec.loaded;
    public int rootCount => rec?.roots.Count ?? 0;
    public bool IsValid() => rec != null;
    public GameObject[] GetRootGameObjects() => rec?.roots.ToArray() ?? new GameObject[0];
}
