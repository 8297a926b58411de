/*
 * Base serializable record of one scene object: a GUID ID, a name, an STransform and the parent's
 * ID. Data flattens these into a Hashtable for network messages and rebuilds them from one. Mono
 * links the runtime component that Dirty compares against, and it is never serialized. Equality
 * and hashing use the ID alone.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class RelaySceneObject
{
    public STransform stransform;
    public string ID = string.Empty;
    public string name = "";
    public string parentID = string.Empty;

    [NonSerialized]
    protected RelaySceneObjectMono mono;

    /// <summary>
    /// The setter expects every key the getter writes, casts without checks, and needs stransform
    /// already created.
    /// </summary>
    public virtual Hashtable Data
    {
        get
        {
            Hashtable data = new Hashtable();
            data["ID"] = ID;
            data["name"] = name;
            data["position"] = stransform.position;
            data["rotation"] = stransform.rotation;
            data["scale"] = stransform.scale;
            data["parentID"] = parentID;
            return data;
        }

        set
        {
            ID = (string)value["ID"];
            name = (string)value["name"];
            stransform.position = (float[])value["position"];
            stransform.rotation = (float[])value["rotation"];
            stransform.scale = (float[])value["scale"];
            parentID = (string)value["parentID"];
        }
    }

    /// <summary>
    /// A blank name is replaced, and stored, by the class name without "RelaySceneObject_", e.g.
    /// RelaySceneObject_Drone gives "Drone".
    /// </summary>
    public string Name
    {
        get
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                name = this.GetType().Name.Replace("RelaySceneObject_", "");
            }
            return name;
        }

        set { name = value; }
    }

    /// <summary>
    /// Only the first non-null assignment sticks; later sets are ignored.
    /// </summary>
    public virtual RelaySceneObjectMono Mono
    {
        get { return mono; }
        set { if (mono == null) mono = value; }
    }

    /// <summary>
    /// Requires a Mono; true when the stored transform or parent ID no longer matches the live
    /// object.
    /// </summary>
    public virtual bool Dirty
    {
        get
        {
            if (!stransform.Equals(Mono.transform)) return true;
            if (Mono.parentID != parentID) return true;
            return false;
        }
    }

    /// <summary>
    /// Blank names throw; each new object gets a fresh GUID and starts at Vector3.up, (0, 1, 0).
    /// </summary>
    public RelaySceneObject(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new System.Exception("Cant do that");
        }

        this.ID = Guid.NewGuid().ToString();
        this.name = name;
        this.stransform = new STransform();
        this.stransform.Position = Vector3.up;
    }

    public virtual string GetPrefabPath()
    {
        return string.Empty;
    }

    public virtual void UpdateData()
    {
        if (Mono != null)
        {
            Mono.WriteToSceneObject();
        }
    }

    /// <summary>
    /// Comparing with null is true when ID is empty, so IsNull treats ID-less objects as missing.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return string.IsNullOrEmpty(ID);
        }

        RelaySceneObject other = obj as RelaySceneObject;
        if (other != null)
        {
            return ID == other.ID;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return ID.GetHashCode();
    }

    public override string ToString()
    {
        return name;
    }

    public static bool IsNull(RelaySceneObject sceneObject)
    {
        return sceneObject == null || sceneObject.Equals(null);
    }
}
