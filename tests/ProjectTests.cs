/*
 * Runs the workspace's project flow through Manager and checks each step: creating and opening
 * projects, importing and removing models, model scale, spawning scene objects, saving and
 * reloading scenes, dirty tracking, recent projects, unique names and load timeouts. Project
 * builds a project folder on disk and moves ModelFiles cubes into its Models folder, so tests
 * start from real files. Manager, folder, errors, Run, Frames and OpenProject come from
 * WorkspaceTest. Tests that finish with Assert.Empty(errors) require that no error was collected
 * during the run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ProjectTests : WorkspaceTest
{
    // A project folder made with CreateProject whose Models/ holds a glTF cube per name.
    private RelayProject Project(string name, params string[] models)
    {
        string dir = Path.Combine(folder, name);
        Manager.CreateProject(dir);
        foreach (string model in models)
        {
            // Gltf writes into folder/source-<model>. The .gltf's directory is moved whole, with
            // its .bin and textures, to Models/<model>, so the model's folder carries the model's
            // name.
            Directory.Move(Path.GetDirectoryName(ModelFiles.Gltf(folder, model)), Path.Combine(dir, "Models", model));
        }
        // The project object is created only after the models are in place.
        return new RelayProject(dir);
    }

    /// <summary>
    /// The string currently shown by the manager's feedback text.
    /// </summary>
    private string Feedback => Manager.feedbackText.text.text;

    /// <summary>
    /// Sorting the names makes the assertions independent of the order in which models load.
    /// </summary>
    private static string[] Names(IEnumerable<RelayModel> models) => models.Select(m => m.name).OrderBy(n => n).ToArray();

    [Fact]
    public void J1_CreateProjectMakesItsFolders()
    {
        string dir = Path.Combine(folder, "P");
        RelayProject project = Manager.CreateProject(dir);

        Assert.True(Directory.Exists(Path.Combine(dir, "ProjectSettings")));
        Assert.True(Directory.Exists(Path.Combine(dir, "Models")));
        Assert.True(project.HasProjectSettingsFolder && project.HasModelsFolder);
        Assert.Equal("P", project.Name);
    }

    [Fact]
    public void J2_OpenProjectLoadsItsModelsAndUnloadsTheOthers()
    {
        RelayProject first = Project("P1", "A", "B");
        RelayProject second = Project("P2", "A");
        RelayProject loaded = null;
        // Keeps the last project passed to ProjectLoaded so the test can check which one finished.
        Manager.ProjectLoaded += p => loaded = p;

        Assert.True(Run(() => Manager.LoadProjectAsync(first)));
        Assert.Same(first, loaded);
        Assert.Equal(new[] { "A", "B" }, Names(Manager.loadedModels));
        Assert.All(Manager.loadedModels, m => Assert.Equal(m.name, m.GameObject.name));
        // Loaded model templates stay inactive. Only scene copies made from them are meant to
        // show.
        Assert.All(Manager.loadedModels, m => Assert.False(m.GameObject.activeSelf));
        Assert.Equal("P1 Opened", Feedback);
        Assert.Equal("Opening Project: P1", Manager.loadingPage.Status);
        // The loading page must be closed again once the load completes.
        Assert.False(Manager.loadingPage.Animator.GetBool("open"));

        // B is taken before switching, because P2 has only model A.
        GameObject b = Manager.GetLoadedModel("B").GameObject;
        Assert.True(Run(() => Manager.LoadProjectAsync(second)));
        // Unity destroys objects at the end of a frame, so one frame must pass before b compares
        // equal to null through Unity's overloaded equality.
        Frames(1);
        Assert.Equal(new[] { "A" }, Names(Manager.loadedModels));
        Assert.True(b == null);
        // A new RelayProject for the folder that is already open is refused, so the comparison
        // goes by folder and not by instance.
        Assert.False(Run(() => Manager.LoadProjectAsync(new RelayProject(second.projectFolder))));
        Assert.Empty(errors);

        // A model that fails to load is removed from the project and the disk; the rest still opens.
        Manager.timeout = 300;
        // Mixed gets one good model (Pump) and one folder whose .gltf is plain text and cannot
        // load.
        string dir = Project("Mixed", "Pump").projectFolder;
        string broken = Directory.CreateDirectory(Path.Combine(dir, "Models", "Broken")).FullName;
        File.WriteAllText(Path.Combine(broken, "Broken.gltf"), "not glTF");
        RelayProject mixed = new RelayProject(dir);
        Assert.True(Run(() => Manager.LoadProjectAsync(mixed)));
        Assert.Same(mixed, loaded);
        Assert.Equal(new[] { "Pump" }, Names(Manager.loadedModels));
        Assert.Equal(new[] { "Pump" }, Names(mixed.models));
        Assert.False(Directory.Exists(broken));
        Assert.Equal("Mixed Opened", Feedback);
        Assert.False(Manager.loadingPage.Animator.GetBool("open"));
    }

    [Fact]
    public void J3_ImportModelCopiesItsFilesAndLoadsIt()
    {
        RelayProject project = OpenProject("P");
        // The source lies outside the project, so the import must copy the .gltf, .bin and
        // textures folder into Models/Box.
        string source = ModelFiles.Gltf(folder, "Box");

        RelayModel box = Run(() => Manager.ImportModel(source));
        string dir = Path.Combine(project.ModelsFolder, "Box");
        Assert.True(File.Exists(Path.Combine(dir, "Box.gltf")));
        Assert.True(File.Exists(Path.Combine(dir, "Box.bin")));
        Assert.True(File.Exists(Path.Combine(dir, "textures", "blank.png")));
        Assert.False(box.GameObject.activeSelf);
        Assert.Contains(box, Manager.loadedModels);

        // Importing the same source again gives the name "Box (1)" instead of overwriting Box.
        RelayModel copy = Run(() => Manager.ImportModel(source));
        Assert.Equal("Box (1)", copy.name);
        Assert.NotNull(copy.GameObject);
        // A .glb is a single file. It still gets its own folder, Models/Ball.
        RelayModel ball = Run(() => Manager.ImportModel(ModelFiles.Glb(folder, "Ball")));
        Assert.True(File.Exists(Path.Combine(project.ModelsFolder, "Ball", "Ball.glb")));
        // includeInactive is true because the imported template is kept inactive.
        Assert.NotNull(ball.GameObject.GetComponentInChildren<MeshFilter>(true));
        Assert.Empty(errors);

        Manager.timeout = 300;
        string bad = Path.Combine(folder, "Bad.gltf");
        File.WriteAllText(bad, "not glTF");
        // The returned model is ignored here. The failure shows up only in the feedback text and
        // in the absence of a leftover folder.
        Run(() => Manager.ImportModel(bad));
        Assert.Equal("Error Importing Model: Bad", Feedback);
        Assert.False(Directory.Exists(Path.Combine(project.ModelsFolder, "Bad")));
        Assert.DoesNotContain("Bad", project.models.Select(m => m.name));
    }

    [Fact]
    public void J4_RemoveImportedModelDeletesItsFolderAndObject()
    {
        RelayProject project = OpenProject("P", "Box");
        RelayModel box = Manager.GetLoadedModel("Box");
        GameObject template = box.GameObject;
        RelayModel unloaded = null;
        // Records which model ModelUnloaded reports.
        Manager.ModelUnloaded += m => unloaded = m;

        Assert.True(Manager.RemoveImportedModel(box));
        // One frame lets the destroyed template actually become null.
        Frames(1);
        Assert.False(Directory.Exists(box.folder));
        Assert.True(template == null);
        Assert.Same(box, unloaded);
        Assert.Empty(project.models);
        Assert.Empty(errors);
    }

    [Fact]
    public void J5_ModelScaleIsSavedAndAppliedToEveryCopy()
    {
        RelayProject project = OpenProject("P", "Box");
        RelayModel box = Manager.GetLoadedModel("Box");
        // Two scene copies plus the loaded template make the 3 RelayModelMono objects counted
        // below.
        Manager.CreateNewSceneModel("Box");
        Manager.CreateNewSceneModel("Box");

        // Setting Scale both writes info.rminfo in the model folder and rescales every existing
        // instance.
        box.Scale = 2;
        JObject info = JObject.Parse(File.ReadAllText(Path.Combine(box.folder, "info.rminfo")));
        Assert.Equal(2f, (float)info["scale"]);
        RelayModelMono[] monos = Object.FindObjectsOfType<RelayModelMono>(true);
        Assert.Equal(3, monos.Length);
        Assert.All(monos, m => Assert.Equal(Vector3.one * 2, m.transform.localScale));

        // Opening Q first means reopening P's folder is not the already-open-folder case, so P is
        // really loaded again and its scale must come from the saved file.
        OpenProject("Q");
        Run(() => Manager.LoadProjectAsync(new RelayProject(project.projectFolder)));
        Assert.Equal(2f, Manager.GetLoadedModel("Box").Scale);
        Assert.Equal(Vector3.one * 2, Manager.GetLoadedModel("Box").GameObject.transform.localScale);
        Assert.Empty(errors);
    }

    [Fact]
    public void J6_SceneObjectsSpawnFromTheirPrefabsUnderUniqueNames()
    {
        OpenProject("P", "Box");
        List<RelaySceneObject> spawned = new List<RelaySceneObject>();
        // Collects every object SceneObjectSpawned reports, in order.
        Manager.SceneObjectSpawned += spawned.Add;

        RelaySceneObject_Model model = Manager.CreateNewSceneModel("Box");
        RelaySceneObject_Drone drone = Manager.CreateNewDrone();
        Manager.CreateNewDrone();
        RelaySceneObject_DroneViewer viewer = Manager.CreateNewDroneViewer();
        RelaySceneObject_CollisionDetector detector = Manager.CreateNewCollisionDetector();
        RelaySceneObject_MeasurementTool tool = Manager.CreateNewMeasurementTool();
        Frames(1);

        Assert.Equal(new[] { "Box", "Transformable", "Drone", "Drone (1)", "DroneViewer", "CollisionDetector", "MeasurementTool" },
            spawned.Select(o => o.Name));
        Assert.All(spawned, o => Assert.True(Manager.currentScene.ContainsSceneObject(o)));
        Assert.All(spawned, o => Assert.Equal(o.Name, o.Mono.name));
        Assert.NotNull(drone.Mono.GetComponent<RelayDrone>());
        Assert.NotNull(viewer.Mono.GetComponent<DroneViewer>());
        Assert.NotNull(detector.Mono.GetComponent<CollisionDetector>());
        Assert.NotNull(tool.Mono.GetComponent<MeasurementTool>());

        Assert.IsType<RelaySceneObject_Transformable>(model.Mono.transform.parent.GetComponent<RelaySceneObjectMono>().sceneObject);
        MeshFilter mesh = Assert.Single(model.Mono.GetComponentsInChildren<MeshFilter>());
        // 8 vertices is the ModelFiles cube, so the mesh really comes from the imported file.
        Assert.Equal(8, mesh.sharedMesh.vertices.Length);
        Assert.NotNull(mesh.GetComponent<MeshCollider>());
        // Every transform in the model's hierarchy, itself included, must carry the teleport tag.
        Assert.All(model.Mono.GetComponentsInChildren<Transform>(), t => Assert.Equal("TeleportEnabled", t.tag));
        Assert.Empty(errors);
    }

    // Objects are copied in world space (the model under a moved, turned and scaled transformable),
    // tool endpoints in local space.
    [Fact]
    public void J7_SavedSceneLoadsBackEveryObject()
    {
        RelayProject project = OpenProject("P", "Box");
        RelaySceneObject_Model model = Manager.CreateNewSceneModel("Box");
        Transform holder = model.Mono.transform.parent;
        // The holder is moved, turned and scaled so the model's world transform differs from its
        // local one. The 0.5 local offset is then scaled by 2 and turned 90 degrees.
        holder.SetPositionAndRotation(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0));
        holder.localScale = Vector3.one * 2;
        model.Mono.transform.localPosition = new Vector3(0.5f, 0, 0);
        CollisionDetection2 part = model.Mono.GetComponent<CollisionDetection2>();
        RelaySceneObject_Drone drone = Manager.CreateNewDrone();
        RelaySceneObject_DroneViewer viewer = Manager.CreateNewDroneViewer();
        viewer.droneID = drone.ID;
        // The viewer's drone link is set on the scene object and then pushed to its mono, so the
        // saved scene carries the link.
        viewer.Mono.ReadFromSceneObject();
        CollisionDetector detector = Manager.CreateNewCollisionDetector().Mono.GetComponent<CollisionDetector>();
        detector.Radius = 0.3f;
        detector.AddAttachedObject(part);
        MeasurementTool tool = Manager.CreateNewMeasurementTool().Mono.GetComponent<MeasurementTool>();
        // Endpoint 0 is attached to the model's part. Endpoint 1 is only moved locally, matching
        // the world/local split noted above.
        tool.endpoints[0].AddAttachedObject(part);
        tool.endpoints[1].transform.localPosition = new Vector3(0.4f, 0, 0);
        // Two frames let the attachments and placements settle before the snapshot is taken.
        Frames(2);
        // Snapshot taken before saving: each object's transform and its parent's name, keyed by
        // object name, so the reloaded scene can be compared object by object.
        Dictionary<string, (STransform, string)> saved = Manager.currentScene.sceneObjects.ToDictionary(
            o => o.Name, o => (new STransform(o.Mono.transform), o.Mono.transform.parent?.name));

        Assert.True(Manager.SaveSceneAs("A"));
        Assert.Equal(new[] { "A" }, project.ScenesInProject.Select(s => s.name));
        // NewScene must leave no RelaySceneObjectMono behind once a frame has passed.
        Manager.NewScene();
        Frames(1);
        Assert.Empty(Object.FindObjectsOfType<RelaySceneObjectMono>());

        Manager.LoadScene(project.GetScene("A"));
        Frames(2);
        RelayScene scene = Manager.currentScene;
        // Also checks that every mono is named after its scene object.
        Assert.Equal(saved.Keys, scene.sceneObjects.Select(o => o.Mono.name));
        foreach (RelaySceneObject o in scene.sceneObjects)
        {
            Assert.True(saved[o.Name].Item1.Equals(o.Mono.transform), o.Name);
            Assert.Equal(saved[o.Name].Item2, o.Mono.transform.parent?.name);
        }
        // The indices follow creation order: 0 model, 1 its transformable, 2 drone, 3 viewer, 4
        // detector, 5 tool.
        part = scene.sceneObjects[0].Mono.GetComponent<CollisionDetection2>();
        Assert.Equal("Box", ((RelaySceneObject_Model)scene.sceneObjects[0]).modelName);
        Assert.Equal(8, part.GetComponentInChildren<MeshFilter>().sharedMesh.vertices.Length);
        // The viewer's drone reference is rebuilt from the saved ID to point at the reloaded
        // drone.
        Assert.Same(scene.sceneObjects[2].Mono.GetComponent<RelayDrone>(), scene.sceneObjects[3].Mono.GetComponent<DroneViewer>().drone);
        detector = scene.sceneObjects[4].Mono.GetComponent<CollisionDetector>();
        Assert.Equal(0.3f, detector.Radius, 4);
        // The detector is re-attached to the reloaded part, not to the destroyed original.
        Assert.Same(part, detector.attachedTo);
        tool = scene.sceneObjects[5].Mono.GetComponent<MeasurementTool>();
        Assert.Same(part, tool.endpoints[0].attachedTo);
        Assert.Equal(new Vector3(0.4f, 0, 0), tool.endpoints[1].transform.localPosition);

        Manager.CloseScene();
        Frames(1);
        Assert.Empty(Object.FindObjectsOfType<RelaySceneObjectMono>());

        // A model object closed before its model arrives no longer waits for it.
        Manager.RemoveImportedModel(Manager.GetLoadedModel("Box"));
        // The scene's model object now waits for the removed model Box. NewScene then closes the
        // scene before Box is imported again.
        Manager.LoadScene(project.GetScene("A"));
        Manager.NewScene();
        Frames(1);
        Run(() => Manager.ImportModel(ModelFiles.Gltf(folder, "Box")));
        Frames(1);
        // No MeshCollider means no model object was built when Box arrived after the scene had
        // closed.
        Assert.Empty(Object.FindObjectsOfType<MeshCollider>());
        Assert.Empty(errors);
    }

    [Fact]
    public void J8_SceneIsDirtyAfterMovesAndParentsUntilSaved()
    {
        RelayProject project = OpenProject("P");
        string a = Manager.CreateNewTransformableObject().ID;
        string b = Manager.CreateNewTransformableObject().ID;
        // Saving and then reloading makes the scene start out clean.
        Manager.SaveSceneAs("S");
        Manager.LoadScene(project.GetScene("S"));
        Frames(2);
        RelayScene scene = Manager.currentScene;
        Assert.False(scene.Dirty);

        // A move of a whole unit makes the scene dirty, and a save clears it again.
        scene.GetSceneObjectMono(a).transform.position += Vector3.right;
        Assert.True(scene.Dirty);
        Manager.SaveSceneAs("S");
        Assert.False(scene.Dirty);

        // Re-parenting alone also counts as a change.
        scene.GetSceneObjectMono(b).transform.parent = scene.GetSceneObjectMono(a).transform;
        Assert.True(scene.Dirty);
        Manager.SaveSceneAs("S");
        Assert.False(scene.Dirty);
        Assert.Empty(errors);
    }

    [Fact]
    public void J9_DestroyedSceneObjectLeavesTheScene()
    {
        RelaySceneObject_Drone drone = Manager.CreateNewDrone();
        RelaySceneObject destroyed = null;
        Manager.SceneObjectDestroyed += o => destroyed = o;

        // Destroyed through the mono, so the scene must notice and drop the object on its own.
        drone.Mono.Destroy();
        Frames(1);
        Assert.Same(drone, destroyed);
        Assert.False(Manager.currentScene.ContainsSceneObject(drone));
        Assert.True(drone.Mono == null);
        Assert.Empty(errors);
    }

    [Fact]
    public void J10_RecentProjectsNewestFirstKeptAndListed()
    {
        // The recent-projects list is found as a child of the Workspace object.
        GameObject list = GameObject.Find("Workspace").transform.Find("RecentProjects").gameObject;
        // While no project has been recorded, the list's feedback object shows.
        Assert.True(list.GetComponent<RecentProjectsList>().feedbackText.activeSelf);
        RelayProject p1 = Project("P1");
        RelayProject p2 = Project("P2");
        RelayProject p3 = Project("P3");
        // P1 is added again last, so it moves to the front without duplication: P1, P3, P2.
        foreach (RelayProject p in new[] { p1, p2, p3, p1 }) RecentProjectsManager.AddProjectToRecents(p);
        Assert.Equal(new[] { "P1", "P3", "P2" }, RecentProjectsManager.GetRecents().Select(p => p.Name));

        // Without its Models folder, P3 is left out of the recents.
        Directory.Delete(p3.ModelsFolder);
        string prefs = PlayerPrefs.FilePath;
        // Pointing PlayerPrefs at another file gives no recents. Restoring the path brings them
        // back, so the recents are stored in PlayerPrefs.
        PlayerPrefs.FilePath = Path.Combine(folder, "other.json");
        Assert.Empty(RecentProjectsManager.GetRecents());
        PlayerPrefs.FilePath = prefs;
        Assert.Equal(new[] { "P1", "P2" }, RecentProjectsManager.GetRecents().Select(p => p.Name));

        list.SetActive(false);
        // Re-enabling the list rebuilds its items from the current recents.
        list.SetActive(true);
        ListItem[] items = list.GetComponentsInChildren<ListItem>();
        Assert.Equal(new[] { "P1", "P2" }, items.Select(i => i.text.text));
        Assert.False(list.GetComponent<RecentProjectsList>().feedbackText.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void UniqueNamesCountUpFromTheLastNumber()
    {
        OpenProject("P");
        Manager.CreateNewDrone("Drone (1)");
        // The requested name "Drone (1)" is taken, so counting continues from its number to "Drone
        // (2)" rather than appending another suffix.
        Assert.Equal("Drone (2)", Manager.CreateNewDrone("Drone (1)").Name);
    }

    [Fact]
    public void ModelsAreMatchedByNameAcrossProjects()
    {
        Run(() => Manager.LoadProjectAsync(Project("P1", "A")));
        GameObject template = Manager.GetLoadedModel("A").GameObject;
        int loads = 0;
        // Counts ModelLoaded events only after the first project has finished loading.
        Manager.ModelLoaded += m => loads++;

        // P2 also has a model named A, so the loaded template is kept and reused: no load event
        // fires and the template object is not destroyed.
        Run(() => Manager.LoadProjectAsync(Project("P2", "A")));
        Frames(1);
        Assert.Equal(0, loads);
        Assert.True(template != null);
        Assert.Same(template, Manager.GetLoadedModel("A").GameObject);
        Assert.NotNull(Manager.CreateNewSceneModel("A"));
        Assert.True(Manager.ProjectIsLoaded);
        Assert.True(RelayWorkspaceUIManager.instance.NetworkProjectIsLoaded);
        Assert.Empty(errors);
    }

    [Fact]
    public void SceneIsDirtyOnlyBeyondTheTolerances()
    {
        OpenProject("P", "Box");
        RelaySceneObject_Model model = Manager.CreateNewSceneModel("Box");
        Transform t = model.Mono.transform.parent;
        CollisionDetector detector = Manager.CreateNewCollisionDetector().Mono.GetComponent<CollisionDetector>();
        MeasurementTool tool = Manager.CreateNewMeasurementTool().Mono.GetComponent<MeasurementTool>();
        Manager.SaveSceneAs("S");
        // Applies a change, reads Dirty, then saves so that each check starts from a clean scene.
        bool DirtyAfter(System.Action change)
        {
            change();
            bool dirty = Manager.currentScene.Dirty;
            Manager.SaveSceneAs("S");
            return dirty;
        }

        // Changes of 0.009 in position or scale, 0.9 degrees of rotation and 0.005 of radius all
        // stay inside the tolerances and leave the scene clean.
        Assert.False(DirtyAfter(() => t.position += new Vector3(0.009f, 0, 0)));
        Assert.False(DirtyAfter(() => t.rotation *= Quaternion.Euler(0.9f, 0, 0)));
        Assert.False(DirtyAfter(() => t.localScale += new Vector3(0, 0.009f, 0)));
        Assert.False(DirtyAfter(() => detector.Radius += 0.005f));
        // Attaching and detaching always make the scene dirty, whatever the size.
        Assert.True(DirtyAfter(() => detector.AddAttachedObject(model.Mono.GetComponent<CollisionDetection2>())));
        Assert.True(DirtyAfter(() => detector.RemoveAttachedObject(model.Mono.GetComponent<CollisionDetection2>())));
        Assert.False(DirtyAfter(() => tool.endpoints[1].transform.localPosition += new Vector3(0.009f, 0, 0)));
        Assert.Empty(errors);
    }

    [Fact]
    public void FinishedLoadsDoNotTimeOutTheNextOne()
    {
        OpenProject("P");
        // Box finishes well within this timeout. The test then checks that its finished timer does
        // not cut short the next load.
        Manager.timeout = 1000;
        Run(() => Manager.ImportModel(ModelFiles.Gltf(folder, "Box")));
        Manager.timeout = 3000;
        string bad = Path.Combine(folder, "Bad.gltf");
        File.WriteAllText(bad, "not glTF");

        Task<RelayModel> import = Begin(() => Manager.ImportModel(bad));
        // After 1.5 the bad import must still be running under the new, longer timeout, and
        // LoadingModel must still be set.
        EngineHost.RunUntil(() => import.IsCompleted, 1.5f);
        Assert.False(import.IsCompleted);
        Assert.True(Manager.LoadingModel);
        EngineHost.Wait(import);
        Assert.Equal("Error Importing Model: Bad", Feedback);
        // The failed import must leave the earlier Box model loaded.
        Assert.NotNull(Manager.GetLoadedModel("Box").GameObject);
    }
}
