using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SharedMethods
{
    /// <summary>
    /// The "a/b/c" path from root down to target, as root.Find resolves it.
    /// </summary>
    public static string GetPathTo(Transform root, Transform target)
    {
        List<string> names = new List<string>();
        for (Transform t = target; t != null && t != root; t = t.parent)
        {
            names.Insert(0, t.name);
        }
        return string.Join("/", names);
    }

    public static T FindEvenInactiveComponentInScene<T>(Scene scene) where T : Component
    {
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            T component = root.GetComponentInChildren<T>(true);
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    /// <summary>
    /// Every T on scene objects, inactive ones included; only the active scene's unless searchAllScenes.
    /// </summary>
    public static T[] FindEvenInactiveComponents<T>(bool searchAllScenes) where T : Component
    {
        string activeScene = SceneManager.GetActiveScene().name;
        return UnityEngine.Object.FindObjectsOfType<T>(true)
            .Where(c => searchAllScenes || c.gameObject.scene.name == activeScene).ToArray();
    }

    public static bool AlmostEquals(float a, float b, float tolerance)
    {
        return Math.Abs(a - b) <= tolerance;
    }

    /// <summary>
    /// Adds value unless preventDuplicates and the list holds it already; returns whether it was added.
    /// Duplicates are prevented by default: every caller re-adds the same values (Popup_Input on each
    /// enable, the scene objects on each save).
    /// </summary>
    public static bool AddListValue<T>(this List<T> list, T value, bool preventDuplicates = true)
    {
        if (preventDuplicates && list.Contains(value))
        {
            return false;
        }
        list.Add(value);
        return true;
    }

    /// <summary>
    /// Sets the key's value when the key is new or overwrite is true; returns whether it was set.
    /// </summary>
    public static bool AddDictionaryValue<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, TValue value, bool overwrite = false)
    {
        if (!overwrite && dictionary.ContainsKey(key))
        {
            return false;
        }
        dictionary[key] = value;
        return true;
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }

    public static void SetGlobalScale(this Transform transform, Vector3 globalScale)
    {
        transform.localScale = Vector3.one;
        Vector3 lossy = transform.lossyScale;
        transform.localScale = new Vector3(globalScale.x / lossy.x, globalScale.y / lossy.y, globalScale.z / lossy.z);
    }

    /// <summary>
    /// A MeshCollider on every part of the model that has a mesh.
    /// </summary>
    public static void CreateColliders(GameObject model)
    {
        foreach (MeshFilter meshFilter in model.GetComponentsInChildren<MeshFilter>(true))
        {
            if (meshFilter.sharedMesh != null)
            {
                meshFilter.gameObject.AddComponent<MeshCollider>().sharedMesh = meshFilter.sharedMesh;
            }
        }
    }

    public static void RunOnChildrenRecursive(GameObject gameObject, Action<GameObject> action)
    {
        action(gameObject);
        foreach (Transform child in gameObject.transform)
        {
            RunOnChildrenRecursive(child.gameObject, action);
        }
    }
}
