// Stand-in for SceneManager (UnityEngine.SceneManagement): scenes built by registered host builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public static class SceneManager
{
    internal static readonly List<Scene.Rec> scenes = new List<Scene.Rec>();
    internal static Scene.Rec active = NewScene("Workspace");
    static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
    static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

    public static Scene GetActiveScene() => new Scene { rec = active };
    public static Scene GetSceneByName(string name) => new Scene { rec = scenes.Find(s => s.name == name) };

    // Host hook: LoadSceneAsync(name) runs this builder (next frame) with the new scene active.
    public static void RegisterSceneBuilder(string name, Action builder) => builders[name] = builder;

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        if (!builders.ContainsKey(sceneName))
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return null;
        }
        var op = new AsyncOperation();
        pending.Add((sceneName, mode, op));
        return op;
    }

    static Scene.Rec NewScene(string name)
    {
        var rec = new Scene.Rec { name = name };
        scenes.Add(rec);
        return rec;
    }

    internal static void RunPending()
    {
        var list = pending.ToArray();
        pending.Clear();
        foreach (var (name, mode, op) in list)
        {
            // A Single load here drops the earlier scenes' objects without calling OnDisable or
            // OnDestroy on them, whereas Unity calls both on objects of a scene it unloads.
            if (mode == LoadSceneMode.Single) DropAll();
            var previous = active;
            active = NewScene(name);
            try { builders[name](); } catch (Exception e) { Debug.LogException(e); }
            if (mode == LoadSceneMode.Additive) active = previous;
            op.isDone = true;
        }
    }

    // Every scene object marked destroyed without messages; no scene left.
    static void DropAll()
    {
        foreach (var s in scenes)
            foreach (var r in s.roots) Lifecycle.MarkDestroyed(r);
        scenes.Clear();
    }

    internal static void Reset()
    {
        DropAll();
        builders.Clear();
        pending.Clear();
        active = NewScene("Workspace");
    }

    internal static List<GameObject> AllObjects()
    {
        var list = new List<GameObject>();
        foreach (var s in scenes)
            foreach (var r in s.roots) Add(r, list);
        return list;
    }

    static void Add(GameObject g, List<GameObject> list)
    {
        list.Add(g);
        foreach (var c in g.m_Transform.children) Add(c.m_GO, list);
    }
}
