/*
 * Runs the editor's project, scene and model state. It loads a project's model files through the
 * glTF importer, keeps each as an inactive template in loadedModels, and spawns scene objects as
 * networked prefabs bound to scene data. Model loads share the loadingModel, tcs and cts fields,
 * so only one may run at a time; LoadProjectAsync awaits each load before starting the next. A
 * load ends when the importer calls back or when CheckTimeout's timer runs out with no progress,
 * whichever comes first. Listeners learn of each change through the public Action events.
 */
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using System.IO;
using Siccity.GLTFUtility;
using BeamNetworking;
using TMPro;

public class RelaySceneManager : MonoBehaviourBeamCallbacks
{
    /// <summary>
    /// Set in Awake to the first manager; scene objects and other scripts reach the manager through
    /// it.
    /// </summary>
    public static RelaySceneManager instance;

    public static string networkProjectKey = "netproj";

    public RelayProject currentProject = null;
    public RelayScene currentScene = null;
    public List<RelayModel> loadedModels = new List<RelayModel>();

    /// <summary>
    /// Set only while LoadModel runs, and cleared when it ends; LoadingModel reports it.
    /// </summary>
    protected RelayModel loadingModel;
    /// <summary>
    /// Completion for the load running now. Each LoadModel replaces it, and either the importer
    /// callback or the timeout completes it.
    /// </summary>
    protected TaskCompletionSource<GameObject> tcs;
    /// <summary>
    /// Milliseconds without a finish or a progress update before a load is failed; with 5000, a
    /// load gives up 5 s after its last progress update.
    /// </summary>
    public int timeout = 5000;

    public LoadingPage loadingPage;
    public FeedbackText feedbackText;

    public Action<RelayProject> ProjectLoaded;
    public Action<RelayScene> SceneLoaded;
    public Action<RelayScene> SceneSaved;
    public Action<RelayModel> ModelLoaded;
    public Action<RelayModel> ModelUnloaded;
    public Action<RelaySceneObject> SceneObjectSpawned;
    public Action<RelaySceneObject> SceneObjectDestroyed;

    /// <summary>
    /// Timer of the current timeout wait; it is cancelled on each restart and when the load
    /// finishes.
    /// </summary>
    private CancellationTokenSource cts;

    /// <summary>
    /// True only if a project folder is set and every project model has a loaded GameObject
    /// (matched by name, as a model kept from the previous project is another instance).
    /// </summary>
    public bool ProjectIsLoaded
    {
        get
        {
            if (currentProject == null || string.IsNullOrWhiteSpace(currentProject.projectFolder))
            {
                return false;
            }
            foreach (RelayModel model in currentProject.models)
            {
                if (GetLoadedModel(model.name)?.GameObject == null)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool SceneIsLoaded
    {
        get
        {
            if (currentScene == null || string.IsNullOrWhiteSpace(currentScene.name))
            {
                return false;
            }
            return true;
        }
    }

    public bool LoadingModel
    {
        get
        {
            if (loadingModel == null || string.IsNullOrWhiteSpace(loadingModel.name))
            {
                return false;
            }
            return true;
        }
    }

    private void Awake()
    {
        // A second manager destroys its own GameObject, so instance keeps pointing at the first;
        // the first starts with an empty scene.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;

            NewScene();
        }
    }

    /// <summary>
    /// Builds the project layout (the folder plus ProjectSettings and Models subfolders) and
    /// returns a RelayProject for it without loading it.
    /// </summary>
    public RelayProject CreateProject(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        Directory.CreateDirectory(Path.Combine(path, "ProjectSettings"));
        Directory.CreateDirectory(Path.Combine(path, "Models"));

        return new RelayProject(path);
    }


    public async Task<bool> LoadProjectAsync(RelayProject project)
    {
        // Null, or a project equal to the current one, returns false with nothing changed. The new
        // scene is opened before the models change, so no object of the old project's scene
        // survives.
        if (project != null && !project.Equals(currentProject))
        {
            loadingPage.Open("Opening Project: " + project.Name);

            currentProject = project;

            NewScene();

            // Starts from every loaded model and strikes those the new project still uses;
            // whatever remains is unloaded after the loop.
            List<RelayModel> toBeDeleted = new List<RelayModel>(loadedModels);

            // Iterates a copy because a failed load calls RemoveImportedModel on this project, so
            // changes to project.models cannot break the loop.
            foreach (RelayModel model in new List<RelayModel>(project.models))
            {
                if (ModelIsLoaded(model))
                {
                    toBeDeleted.Remove(model);
                }
                else
                {
                    // Awaited one at a time because loads share loadingModel, tcs and cts.
                    await LoadModel(model);
                }
            }

            foreach (RelayModel model in toBeDeleted)
            {
                UnloadModel(model);
            }

            // Frees the assets of the model templates that were just destroyed.
            Resources.UnloadUnusedAssets();

            loadingPage.Close();

            feedbackText.ShowFeedback(project.Name + " Opened", FeedbackText.FeedbackType.Info);
            ProjectLoaded?.Invoke(project);

            return true;
        }
        return false;
    }


    public bool CloseScene()
    {
        // With currentScene cleared first, DestroySceneObject's check cannot match objects of the
        // closed scene, so that scene's data keeps them.
        RelayScene closingScene = currentScene;
        currentScene = null;

        if (closingScene != null)
        {
            // The loop runs over a copy, so it stays valid even if destroying an object changes
            // sceneObjects.
            List<RelaySceneObject> objects = new List<RelaySceneObject>(closingScene.sceneObjects);
            foreach (RelaySceneObject sceneObject in objects)
            {
                // Objects that were never spawned have no Mono and are skipped.
                if (sceneObject.Mono != null)
                    sceneObject.Mono.Destroy();
            }
        }

        return true;
    }

    /// <summary>
    /// Always returns true; Awake and LoadProjectAsync call it to start from an empty scene.
    /// </summary>
    public bool NewScene()
    {
        CloseScene();

        currentScene = new RelayScene();
        SceneLoaded?.Invoke(currentScene);

        return true;
    }

    /// <summary>
    /// Takes the given scene as current and spawns a new networked object for each of its objects;
    /// the scene must not be null.
    /// </summary>
    public bool LoadScene(RelayScene scene)
    {
        CloseScene();

        currentScene = scene;

        foreach (RelaySceneObject sceneObject in scene.sceneObjects)
        {
            SpawnSceneObject(sceneObject);
        }

        SceneLoaded?.Invoke(scene);
        feedbackText.ShowFeedback(scene.name + " Opened", FeedbackText.FeedbackType.Info);
        return true;
    }

    /// <summary>
    /// The scene is renamed before the write, so the new name stays even if the write fails. For
    /// example, "Hangar" is written to Hangar.rscene in the project folder, replacing any file of
    /// that name.
    /// </summary>
    public bool SaveSceneAs(string sceneName)
    {
        currentScene.name = sceneName;
        currentScene.UpdateData();

        // Any IO or serialization error is logged and returns false, and SceneSaved is not raised.
        try
        {
            BFProtocol serializer = new BFProtocol();
            using (FileStream fs = File.Create(Path.Combine(currentProject.projectFolder, sceneName + ".rscene")))
            {
                serializer.Serialize(fs, currentScene, false);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return false;
        }
        SceneSaved?.Invoke(currentScene);
        feedbackText.ShowFeedback("Scene saved as " + currentScene.name, FeedbackText.FeedbackType.Info);
        return true;
    }



    public async Task<RelayModel> ImportModel(string path)
    {
        // Adds the file to the current project, then shows the loading page while LoadModel runs.
        RelayModel importedModel = currentProject.ImportModel(path);
        if (!importedModel.Equals(null))
        {
            loadingPage.Open("Importing Model: " + importedModel.name);
            await LoadModel(importedModel);
            loadingPage.Close();
            return importedModel;
        }
        return null;
    }
    protected async Task<bool> LoadModel(RelayModel modelToLoad)
    {
        if (modelToLoad.Equals(null))
        {
            Debug.LogError("Cannot load null model");
            return false;
        }
        // Names are the key: a second model with an already loaded name is refused, not replaced.
        if (ModelIsLoaded(modelToLoad))
        {
            feedbackText.ShowFeedback("A model with that name has already been loaded", FeedbackText.FeedbackType.Info);
            return false;
        }

        loadingModel = modelToLoad;

        // source keeps this load's own completion, so the callback below can tell whether tcs
        // still belongs to it.
        TaskCompletionSource<GameObject> source = tcs = new TaskCompletionSource<GameObject>();

        // The importer calls back on finish and on progress; each progress update resets the
        // timeout. A load that already timed out may finish late: its object is dropped, not given
        // to the load running then.
        Importer.LoadFromFileAsync(loadingModel.path, new ImportSettings(), (modelObject, modelAnimations) =>
        {
            if (tcs == source && !source.Task.IsCompleted) OnFinishedLoadingModel(modelObject, modelAnimations);
            else Destroy(modelObject);
        }, OnLoadingModelProgressUpdated);

        // Starts the timeout before awaiting; each progress update restarts it.
        CheckTimeout();

        // A null result means the timer ran out before the importer finished.
        GameObject importedModel = await tcs.Task;

        if (importedModel != null)
        {
            Debug.Log("OnFinishedLoadingModel - " + loadingModel.name);

            // The import is wrapped in an inactive parent named after the model. That parent is
            // the template that RelaySceneObjectMono_Model copies and activates for each scene
            // object.
            GameObject parent = new GameObject(loadingModel.name);
            importedModel.transform.parent = parent.transform;
            parent.SetActive(false);
            loadingModel.GameObject = parent;
            loadedModels.Add(loadingModel);

            ModelLoaded?.Invoke(loadingModel);
            feedbackText.ShowFeedback("Model Imported: " + loadingModel.name, FeedbackText.FeedbackType.Info);
        }
        else
        {
            feedbackText.ShowFeedback("Error Importing Model: " + loadingModel.name, FeedbackText.FeedbackType.Error);
            // A model that fails to load is also removed from the project, so the project does not
            // list a model it cannot show.
            RemoveImportedModel(modelToLoad);
        }
        loadingModel = null;

        return importedModel != null;
    }

    /// <summary>
    /// Called without await: it runs until its first await and returns, and the delay keeps running
    /// in the background.
    /// </summary>
    protected async void CheckTimeout()
    {
        // Cancels any earlier wait, so only the latest call can fail the load. With a timeout of
        // 5000, progress at 2 s and at 4 s moves the deadline to 9 s.
        if (cts != null)
        {
            if (cts.Token.CanBeCanceled)
            {
                cts.Cancel();
            }
        }
        CancellationTokenSource source = new CancellationTokenSource();
        cts = source;

        // A cancelled Task.Delay throws into the catch, ending this wait with no result. SetResult
        // also throws there if the load has already completed.
        try
        {
            await Task.Delay(timeout, source.Token);
            // Reached only if the delay ran its full length uncancelled; LoadModel then receives
            // null.
            tcs.SetResult(null);
        }
        catch (Exception e)
        {

        }
        finally
        {
            source.Dispose();
            // A newer call may already have stored its own source, so only this call's source is
            // cleared.
            if (cts == source)
            {
                cts = null;
            }
        }
    }

    void OnLoadingModelProgressUpdated(float progress)
    {
        CheckTimeout();
    }

    /// <summary>
    /// The timer is cancelled before the result is set, so it cannot fire for a load that has
    /// already finished.
    /// </summary>
    private void OnFinishedLoadingModel(GameObject modelObject, AnimationClip[] modelAnimations)
    {
        if (cts != null)
        {
            if (cts.Token.CanBeCanceled)
            {
                cts.Cancel();
            }
        }
        tcs.SetResult(modelObject);
    }

    public RelayModel GetLoadedModel(string modelName)
    {
        return loadedModels.Find(m => m.name == modelName);
    }
    
    /// <summary>
    /// Matches by name, not by instance, so a same-named model kept from another project counts as
    /// loaded.
    /// </summary>
    protected bool ModelIsLoaded(RelayModel model)
    {
        if (loadedModels.Find(m => m.name == model.name) != null)
        {
            return true;
        }
        return false;
    }

    public bool RemoveImportedModel(RelayModel model)
    {
        // Drops the model from the current project's list, then unloads it if it is loaded.
        currentProject.RemoveImportedModel(model);

        return UnloadModel(model);
    }

    /// <summary>
    /// Returns false if no model of that name is loaded. Destroying the template leaves the scene
    /// copies already instantiated from it in place.
    /// </summary>
    protected bool UnloadModel(RelayModel model)
    {
        if (ModelIsLoaded(model))
        {
            Destroy(model.GameObject);
            loadedModels.Remove(model);

            ModelUnloaded?.Invoke(model);

            return true;
        }
        return false;
    }

    public RelaySceneObject_Model CreateNewSceneModel(string modelName)
    {
        // Gives null when no model of that name is loaded; the overload below then logs and
        // returns null.
        RelayModel model = loadedModels.Find(m => m.name == modelName);

        return CreateNewSceneModel(model);
    }

    public RelaySceneObject_Model CreateNewSceneModel(RelayModel model)
    {
        if (model == null || model.GameObject == null)
        {
            Debug.LogError("Cant spawn Scene Model - Model does not exist");
            return null;
        }

        // CreateNewSceneObjectName gives a name that is unique in the scene, based on the model's
        // name.
        RelaySceneObject_Model newSceneObject = new RelaySceneObject_Model(currentScene.CreateNewSceneObjectName(model.name));
        newSceneObject.modelName = model.name;

        currentScene.AddSceneObject(newSceneObject);

        SpawnSceneObject(newSceneObject);


        // The spawned model is reparented under a new Transformable scene object, which is itself
        // added to the scene data.
        RelaySceneObject_Transformable newTransformable = CreateNewTransformableObject();
        newSceneObject.Mono.transform.parent = newTransformable.Mono.transform;

        return newSceneObject;
    }

    public RelaySceneObject_Transformable CreateNewTransformableObject(string name = null)
    {
        return CreateNewSceneObject<RelaySceneObject_Transformable>(name);
    }

    public RelaySceneObject_Drone CreateNewDrone(string name = null)
    {
        return CreateNewSceneObject<RelaySceneObject_Drone>(name);
    }

    public RelaySceneObject_DroneViewer CreateNewDroneViewer(string name = null)
    {
        return CreateNewSceneObject<RelaySceneObject_DroneViewer>(name);
    }
    public RelaySceneObject_CollisionDetector CreateNewCollisionDetector(string name = null)
    {
        return CreateNewSceneObject<RelaySceneObject_CollisionDetector>(name);
    }
    public RelaySceneObject_MeasurementTool CreateNewMeasurementTool(string name = null)
    {
        return CreateNewSceneObject<RelaySceneObject_MeasurementTool>(name);
    }

    /// <summary>
    /// T needs a constructor taking a single string, or Activator throws.
    /// </summary>
    protected T CreateNewSceneObject<T>(string name = null) where T : RelaySceneObject
    {
        if (typeof(T) == typeof(RelaySceneObject_Model))
        {
            Debug.LogError("Cannot spawn a Scene Model without a reference to which model to spawn");
            return null;
        }
        if (string.IsNullOrWhiteSpace(name))
        {
            // The default name comes from the type: RelaySceneObject_Drone gives "Drone", which
            // the next line makes unique in the scene.
            name = typeof(T).Name.Replace("RelaySceneObject_", "");
        }

        name = currentScene.CreateNewSceneObjectName(name);

        T newSceneObject = (T)Activator.CreateInstance(typeof(T), name);

        currentScene.AddSceneObject(newSceneObject);
        SpawnSceneObject(newSceneObject);

        return newSceneObject;
    }

    /// <summary>
    /// Returns the same data object it was given, or null for null input.
    /// </summary>
    protected T SpawnSceneObject<T>(T sceneObject) where T : RelaySceneObject
    {
        if (RelaySceneObject.IsNull(sceneObject))
        {
            return null;
        }

        // Spawned over the network 10 units above the origin with no rotation; Initialize binds
        // the prefab's RelaySceneObjectMono to the data.
        GameObject gameObject = BeamNetwork.Instantiate(sceneObject.GetPrefabPath(), Vector3.up * 10, Quaternion.identity);
        gameObject.GetComponent<RelaySceneObjectMono>().Initialize(sceneObject);

        SceneObjectSpawned?.Invoke(sceneObject);

        return sceneObject;
    }

    public virtual void DestroySceneObject(RelaySceneObject sceneObject)
    {
        if (RelaySceneObject.IsNull(sceneObject))
        {
            return;
        }

        // Only removes the object from the scene data; the Mono's GameObject is not destroyed
        // here.
        // Destruction comes at the end of the frame, when the scene may be closed (null) or
        // reloaded (new objects with the same IDs), so only this very object is removed.
        if (ReferenceEquals(instance.currentScene?.GetSceneObject(sceneObject.ID), sceneObject))
            instance.currentScene.RemoveSceneObject(sceneObject);

        // Raised even when the object was not found in the current scene.
        SceneObjectDestroyed?.Invoke(sceneObject);
    }
}
