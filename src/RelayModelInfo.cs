/*
 * Persists one model's scale as JSON at a given path. Constructing with a path writes the file at
 * once, and every Scale change rewrites it. FromFile reads the file back and reattaches the path.
 */
using System;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class RelayModelInfo
{
    [NonSerialized]
    string path = null;

    /// <summary>
    /// Opt-in serialization writes only this field, e.g. {"scale":1.0}. Json.NET sets the field
    /// directly on load, so reading never triggers a write.
    /// </summary>
    [JsonProperty]
    float scale = 1f;
    public float Scale
    {
        get { return scale; }
        set { scale = value; WriteToFile(); } 
    }

    /// <summary>
    /// Writes the file immediately, replacing any existing one with scale 1.
    /// </summary>
    public RelayModelInfo(string path)
    {
        this.path = path;
        WriteToFile();
    }

    [JsonConstructor]
    private RelayModelInfo()
    {
    }

    public void WriteToFile()
    {
        try
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }

    public static RelayModelInfo FromFile(string path)
    {
        if (File.Exists(path))
        {
            try
            {
                RelayModelInfo info = JsonConvert.DeserializeObject<RelayModelInfo>(File.ReadAllText(path));
                info.path = path;
                return info;
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        return null;
    }
}
