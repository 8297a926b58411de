using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BeamNetworking;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as the start joins it: a fresh engine, PlayerPrefs in a folder of
/// the test's own, and the workspace built by Program.BuildWorkspace.
/// </summary>
public abstract class WorkspaceTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "relay-tests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> errors = new List<string>();

    protected RelaySceneManager Manager => RelaySceneManager.instance;

    protected WorkspaceTest()
    {
        Directory.CreateDirectory(folder);
        BeamNetwork.Disconnect();
        EngineHost.Reset();
        PlayerPrefs.FilePath = Path.Combine(folder, "playerprefs.json");
        Application.logMessageReceived += OnLog;
        Program.BuildWorkspace();
        Frames(3);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) errors.Add(condition);
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    protected static void Frames(int count, float deltaTime = 1 / 60f) => EngineHost.RunFrames(count, deltaTime);

    /// <summary>Starts async program code on the loop's context and runs frames until it ends.</summary>
    protected static T Run<T>(Func<Task<T>> start)
    {
        EngineHost.Frame();
        return EngineHost.Wait(start());
    }

    /// <summary>Starts async code on the loop's context and runs frames until it is waiting.</summary>
    protected static Task<T> Begin<T>(Func<Task<T>> start)
    {
        EngineHost.Frame();
        Task<T> task = start();
        Frames(2);
        return task;
    }

    /// <summary>Holds a key for the given time of frames, then releases it.</summary>
    protected static void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        int frames = (int)Math.Round(seconds * 60);
        Frames(frames);
        Input.SetKey(key, false);
        Frames(1);
    }

    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    protected RelayProject OpenProject(string name, params string[] models)
    {
        RelayProject project = Manager.CreateProject(Path.Combine(folder, name));
        Run(() => Manager.LoadProjectAsync(project));
        foreach (string model in models)
        {
            Run(() => Manager.ImportModel(ModelFiles.Gltf(folder, model)));
        }
        return project;
    }
}
