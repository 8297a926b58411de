// Stand-in for Resources (UnityEngine): loads prefab/material JSON assets from <app>/Resources, cached per path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Resources
{
    internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
    internal static int loading; // > 0 while assets are built: new GameObjects are assets

    public static T Load<T>(string path) where T : Object
    {
        var o = Load(path);
        if (o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent(typeof(T)) as T;
        return o as T;
    }

    public static Object Load(string path)
    {
        if (cache.TryGetValue(path, out var o)) return o;
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
        loading++;
        try
        {
            if (File.Exists(file + ".prefab.json")) o = PrefabLoader.LoadPrefab(File.ReadAllText(file + ".prefab.json"));
            else if (File.Exists(file + ".mat.json")) o = PrefabLoader.LoadMaterial(File.ReadAllText(file + ".mat.json"), Path.GetFileName(path));
            else return null;
        }
        finally { loading--; }
        return cache[path] = o;
    }

    /// <summary>
    /// Nothing is unloaded here and null is returned, whereas Unity returns an AsyncOperation.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => null;
}
