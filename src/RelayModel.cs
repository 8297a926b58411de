/*
 * Describes an importable model by its file, its folder and a name taken from that folder, and
 * keeps its scale in an info.rminfo file beside it. The scene object is bound once through
 * GameObject, which attaches a RelayModelMono. Equality and hashing use only the name.
 */
using System.IO;
using System;
using UnityEngine;



[Serializable]
public class RelayModel
{
    public string name;
    public string path;
    public string folder;

    private RelayModelInfo modelInfo;

    [NonSerialized]
    public GameObject gameObject;
    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
        set
        {
            // Binds only the first object; later assignments are ignored while one is bound.
            if (gameObject == null)
            { 
                gameObject = value;
                gameObject.AddComponent<RelayModelMono>().Initialize(this);
            }
        }
    }
    public System.Action ScaleUpdated;
    public float Scale
    {
        get
        {
            return modelInfo.Scale;
        }
        set
        {
            modelInfo.Scale = value;
            // ScaleUpdated fires after every set, even when the value is unchanged.
            ScaleUpdated?.Invoke();
        }
    }

    public RelayModel(string path)
    {
        path = FileHandling.GetModelFile(path);

        if (!File.Exists(path))
        {
            // A missing file leaves path, folder, name and modelInfo unset.
            return;
        }
        this.path = path;
        folder = Path.GetDirectoryName(path);
        // The name is the parent folder's name; for example, Models/Chair/chair.fbx gives Chair.
        name = Path.GetFileName(Path.GetDirectoryName(path));
        GetModelInfo();
    }

    private void GetModelInfo()
    {
        string modelInfoPath = Path.Combine(Path.GetDirectoryName(path), "info.rminfo");
        if (File.Exists(modelInfoPath))
        {
            // An unreadable info file is replaced by a fresh one.
            modelInfo = RelayModelInfo.FromFile(modelInfoPath) ?? new RelayModelInfo(modelInfoPath);
        }
        else
        { 
            modelInfo = new RelayModelInfo(modelInfoPath);
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            // A model with no name counts as equal to null.
            if (string.IsNullOrWhiteSpace(this.name))
            {
                return true;
            }
            return false;
        }
        if (obj is RelayModel other)
        {
            return this.name == other.name;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return this.name != null ? this.name.GetHashCode() : 0;
    }
}
