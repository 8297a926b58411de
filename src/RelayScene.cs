/*
 * Holds a scene's objects in a list and tracks whether the scene needs saving. Adding or removing
 * objects sets a local flag, and Dirty also asks each object whether its live Mono differs from
 * its stored data. UpdateData pulls live state into every object and clears the flag. Membership
 * and lookups rely on RelaySceneObject equality, which compares IDs, and TreeNode is a small
 * parent/child container keyed by ID.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RelayScene
{
    //name of the scene
    public string name = null;

    /// <summary>
    /// NonSerialized, so a scene loaded from disk starts clean.
    /// </summary>
    [System.NonSerialized]
    bool dirty = false;
    /// <summary>
    /// Checks the scene's own flag first, then each object; an object's Dirty reads its Mono, so
    /// every object needs one attached.
    /// </summary>
    public bool Dirty {
        get
        {
            if (dirty) return true;
            foreach (RelaySceneObject sceneObject in sceneObjects)
            {
                if (sceneObject.Dirty) return true;
            }
            return false;
        }
    }

    //data for each object in the scene
    public List<RelaySceneObject> sceneObjects = new List<RelaySceneObject>();

    public RelayScene()
    {
    }

    /// <summary>
    /// Each object copies its Mono's state into itself before the scene flag is cleared.
    /// </summary>
    public void UpdateData()
    {
        foreach (RelaySceneObject sceneObject in sceneObjects)
        {
            sceneObject.UpdateData();
        }

        dirty = false;
    }

    /// <summary>
    /// Creates one TreeNode per distinct ID; a repeated ID reuses the node made first.
    /// </summary>
    public void BuildSceneObjectTree()
    {
        var lookup = new Dictionary<string, TreeNode>();
        foreach (RelaySceneObject sceneObject in sceneObjects)
        {
            if (!lookup.ContainsKey(sceneObject.ID))
                lookup.Add(sceneObject.ID, new TreeNode(sceneObject.ID));

            TreeNode thisNode;
            if (!lookup.TryGetValue(sceneObject.ID, out thisNode))
            {
                thisNode = new TreeNode(sceneObject.ID);
                lookup.Add(sceneObject.ID, thisNode);
            }
        }
    }

    /// <summary>
    /// Rejects null, objects with an empty ID (IsNull counts them as null), and any object whose ID
    /// is already present.
    /// </summary>
    public void AddSceneObject(RelaySceneObject sceneObject)
    {
        if (RelaySceneObject.IsNull(sceneObject)) return;
        if (ContainsSceneObject(sceneObject)) return;
        
        sceneObjects.Add(sceneObject);
        dirty = true;
    }

    public void RemoveSceneObject(RelaySceneObject sceneObject)
    {
        // List.Remove matches by ID through Equals and removes only the first match; the flag is
        // set only when something was removed.
        if (sceneObjects.Remove(sceneObject))
        {
            dirty = true;
        }
    }

    public bool ContainsSceneObject(RelaySceneObject sceneObject)
    {
        return sceneObjects.Contains(sceneObject);
    }

    public bool ContainsSceneObject(string ID)
    {
        return !RelaySceneObject.IsNull(GetSceneObject(ID));
    }

    public RelaySceneObject GetSceneObject(string ID)
    {
        return sceneObjects.Find(so => so.ID == ID);
    }

    /// <summary>
    /// Null both when no object has the ID and when it is of another type.
    /// </summary>
    public T GetSceneObject<T>(string ID) where T : RelaySceneObject
    {
        RelaySceneObject sceneObject = GetSceneObject(ID);
        if (!RelaySceneObject.IsNull(sceneObject))
        {
            if(sceneObject is T validObject)
            {
                return validObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Also null while the object has no Mono attached yet.
    /// </summary>
    public RelaySceneObjectMono GetSceneObjectMono(string ID)
    {
        RelaySceneObject sceneObject = GetSceneObject(ID);
        if(!RelaySceneObject.IsNull(sceneObject))
        {
            return sceneObject.Mono;
        }
        return null;
    }

    public T GetSceneObjectMono<T>(string ID) where T : RelaySceneObjectMono
    {
        RelaySceneObjectMono mono = GetSceneObjectMono(ID);
        if (mono != null)
        {
            if (mono is T validObject)
            {
                return validObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Reading Name here may store a type-based default name on unnamed objects.
    /// </summary>
    public string CreateNewSceneObjectName(string name)
    {
        while (!RelaySceneObject.IsNull(GetSceneObjectByName(name)))
        {
            name = FileHandling.NameDuplicateFile(name);
        }
        return name;
    }

    protected RelaySceneObject GetSceneObjectByName(string name)
    {
        return sceneObjects.Find(so => so.Name == name);
    }

    /// <summary>
    /// Comparing with null is true for an unnamed scene, which lets IsNull treat such scenes as
    /// missing.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return string.IsNullOrEmpty(name);
        }

        RelayScene other = obj as RelayScene;
        if (other != null)
        {
            return name == other.name;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return name?.GetHashCode() ?? 0;
    }

    public static bool IsNull(RelayScene scene)
    {
        return scene == null || scene.Equals(null);
    }
}

/// <summary>
/// Children live in a dictionary keyed by ID, with a back link to the parent.
/// </summary>
class TreeNode : IEnumerable<TreeNode>
{
    public readonly string ID;
    private readonly Dictionary<string, TreeNode> _children =
        new Dictionary<string, TreeNode>();
    public TreeNode Parent { get; private set; }

    public TreeNode(string id)
    {
        this.ID = id;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown ID.
    /// </summary>
    public TreeNode GetChild(string id)
    {
        return _children[id];
    }

    /// <summary>
    /// Detaches the item from its old parent first, so a node sits under one parent at a time;
    /// adding a different node whose ID is already a child here throws.
    /// </summary>
    public void Add(TreeNode item)
    {
        if (item.Parent != null)
        {
            item.Parent._children.Remove(item.ID);
        }

        item.Parent = this;
        _children.Add(item.ID, item);
    }

    /// <summary>
    /// Enumerates direct children only, as Count counts them.
    /// </summary>
    public IEnumerator<TreeNode> GetEnumerator()
    {
        return _children.Values.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int Count
    {
        get
        {
            return _children.Count;
        }
    }
}
