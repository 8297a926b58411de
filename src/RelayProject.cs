/*
 * Represents a project folder on disk. The constructor accepts only an existing directory, then
 * loads every .rscene file into scenes and every subfolder of Models into models. ImportModel
 * copies a model file, with its .bin and textures, into a uniquely named subfolder and registers
 * it, and RemoveImportedModel deletes that folder again. Scenes are read with a BinaryFormatter,
 * and two projects are equal when their folder names match.
 */
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class RelayProject
{
    //relay objects in the project
    private List<RelayScene> scenes = new List<RelayScene>();
    public List<RelayModel> models = new List<RelayModel>();

    string name = null;
    public string projectFolder = null;

    /// <summary>
    /// Last path segment of projectFolder, e.g. "D:/Work/Demo" gives "Demo". It is null when
    /// projectFolder is null, and a trailing separator gives an empty name.
    /// </summary>
    public string Name
    {
        get
        {
            return Path.GetFileName(projectFolder);
        }
    }

    /// <summary>
    /// With a blank projectFolder this combines with an empty string and yields the relative path
    /// "ProjectSettings", which is why the Has* checks test projectFolder first.
    /// </summary>
    public string ProjectSettingsFolder
    {
        get
        {
            return Path.Combine(string.IsNullOrWhiteSpace(projectFolder) ? string.Empty : 
                projectFolder, "ProjectSettings");
        }
    }

    public string ModelsFolder
    {
        get
        {
            return Path.Combine(string.IsNullOrWhiteSpace(projectFolder) ? string.Empty :
                projectFolder, "Models");
        }
    }

    public bool HasProjectSettingsFolder 
    {
        get
        {
            return !string.IsNullOrWhiteSpace(projectFolder) && Directory.Exists(ProjectSettingsFolder);
        }
    }

    public bool HasModelsFolder
    {
        get
        {
            return !string.IsNullOrWhiteSpace(projectFolder) && Directory.Exists(ModelsFolder);
        }
    }

    /// <summary>
    /// The project name plus the names of the loaded models, in list order.
    /// </summary>
    public Hashtable Info
    {
        get
        {
            Hashtable data = new Hashtable();
            data["name"] = Name;
            List<string> modelNames = new List<string>();
            foreach (RelayModel model in models)
            {
                modelNames.Add(model.name);
            }
            data["models"] = modelNames.ToArray();
            return data;
        }
    }

    /// <summary>
    /// Re-reads the folder on every access instead of returning the cached scenes list, so new or
    /// deleted .rscene files show up, and files that fail to load are left out. Needs projectFolder
    /// to be set.
    /// </summary>
    public List<RelayScene> ScenesInProject
    {
        get
        {
            List<RelayScene> scenesInProject = new List<RelayScene>();
            foreach (string file in Directory.GetFiles(projectFolder))
            {
                if (file.EndsWith(".rscene"))
                {
                    string sceneFileName = Path.GetFileNameWithoutExtension(file);
                    RelayScene scene = GetScene(sceneFileName);
                    if (scene != null)
                    {
                        scenesInProject.Add(scene);
                    }
                }
            }
            return scenesInProject;
        }
    }

    /// <summary>
    /// A blank or missing path leaves projectFolder null and both lists empty.
    /// </summary>
    public RelayProject(string path)
    {
        if (string.IsNullOrWhiteSpace(path) ||
            !Directory.Exists(path))
        {
            return;
        }

        this.projectFolder = path;

        this.ReadScenesInProject();
        this.ReadModelsInProject();
    }

    protected void ReadScenesInProject()
    {
        this.scenes.Clear();
        List<RelayScene> scenes = new List<RelayScene>();

        foreach (string file in Directory.GetFiles(projectFolder))
        {
            if (file.EndsWith(".rscene"))
            {
                string sceneFileName = Path.GetFileNameWithoutExtension(file);
                RelayScene scene = GetScene(sceneFileName);
                if (scene != null)
                {
                    scenes.Add(scene);
                }
            }
        }

        this.scenes.AddRange(scenes);
    }

    /// <summary>
    /// Every subdirectory of Models becomes one RelayModel; with no Models folder the list ends
    /// empty.
    /// </summary>
    protected void ReadModelsInProject()
    {
        this.models.Clear();
        List<RelayModel> models = new List<RelayModel>();

        if (HasModelsFolder)
        {
            foreach(string directory in Directory.GetDirectories(ModelsFolder))
            {
                RelayModel model = new RelayModel(directory);
                if (model != null)
                {
                    models.Add(model);
                }
            }
        }

        this.models.AddRange(models);
    }

    /// <summary>
    /// The RelayModel is built from the copied file's path inside the project, not from the source
    /// path.
    /// </summary>
    public RelayModel ImportModel(string modelPath)
    {
        RelayModel model = new RelayModel(CopyModelToProject(modelPath));
        models.Add(model);
        return model;
    }

    /// <summary>
    /// Appends NameDuplicateFile suffixes until no loaded model has the name; only models is
    /// checked, not the disk. Then copies the model file, a sibling .bin sharing its path minus
    /// extension, and a sibling "textures" folder, the last two only when present. Returns the
    /// copied file's path.
    /// </summary>
    protected string CopyModelToProject(string modelPath)
    {
        string modelName = FileHandling.GetModelName(modelPath);

        while (models.Find(m => m.name == modelName) != null)
        {
            modelName = FileHandling.NameDuplicateFile(modelName);
        }

        string modelFolder = Path.Combine(ModelsFolder, modelName);
        Directory.CreateDirectory(modelFolder);

        string modelFile = FileHandling.CopyFile(modelPath, modelFolder);
        Debug.Log("Copied model file " + modelPath + " to " + modelFile);

        string binPath = FileHandling.GetFullPathWithoutExtension(modelPath) + ".bin";
        if (File.Exists(binPath))
        {
            FileHandling.CopyFile(binPath, modelFolder);
        }

        string texturesPath = Path.Combine(Path.GetDirectoryName(modelPath), "textures");
        if (Directory.Exists(texturesPath))
        {
            FileHandling.CopyDirectory(texturesPath, modelFolder, true);
        }

        return modelFile;
    }

    /// <summary>
    /// Models not in the list are ignored. The folder is deleted recursively before the list entry
    /// is removed, so if deletion throws the model stays registered.
    /// </summary>
    public void RemoveImportedModel(RelayModel relayModel)
    {
        if (!models.Contains(relayModel)) return;

        if (!string.IsNullOrWhiteSpace(relayModel.folder) &&
            Directory.Exists(relayModel.folder))
        {
            Directory.Delete(relayModel.folder, true);
        }

        models.Remove(relayModel);
    }

    /// <summary>
    /// Looks for projectFolder/sceneName.rscene; a missing file or any deserialization error is
    /// logged and yields null. Types resolve through BeamNetworking.KnownTypesBinder, and the using
    /// block closes the stream on return.
    /// </summary>
    public RelayScene GetScene(string sceneName)
    {
        string scenePath = Path.Combine(projectFolder, sceneName + ".rscene");
        if (!File.Exists(scenePath))
        {
            Debug.LogError("Could not open Scene - File does not exist");
            return null;
        }

        try
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new BeamNetworking.KnownTypesBinder() };
            using (var fileStream = File.OpenRead(scenePath))
            {
                return (RelayScene)formatter.Deserialize(fileStream);
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e.Message);
        }

        return null;
    }

    /// <summary>
    /// Builds new RelayModel instances from the Models folder without touching the models field.
    /// </summary>
    public List<RelayModel> GetModelsInProject()
    {
        List<RelayModel> modelsInProject = new List<RelayModel>();

        if (HasModelsFolder)
        {
            foreach (string directory in Directory.GetDirectories(ModelsFolder))
            {
                RelayModel model = new RelayModel(directory);
                if (model != null)
                {
                    modelsInProject.Add(model);
                }
            }
        }

        return modelsInProject;
    }

    /// <summary>
    /// Equality and hash use only Name, so same-named folders in different locations compare equal;
    /// a null Name hashes to 0.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is RelayProject other && this.Name == other.Name;
    }

    public override int GetHashCode()
    {
        return Name?.GetHashCode() ?? 0;
    }
}
