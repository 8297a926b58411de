using System;
using System.Collections;
using UnityEngine;
using BeamNetworking;

/// <summary>
/// Keeps the room's shared project: the master client publishes the project it opens, and each
/// client is told when the shared project changes and when it has that project loaded.
/// </summary>
public class RelayWorkspaceUIManager : MonoBehaviourBeamCallbacks
{
    /// <summary>
    /// Singleton; Awake destroys any extra instance.
    /// </summary>
    public static RelayWorkspaceUIManager instance;

    public bool NetworkProjectIsLoaded { get; protected set; }
    public Action<RelayProject> NetworkProjectLoaded;
    public Action NetworkProjectChanged;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
    }

    private void Start()
    {
        if (instance == this)
        {
            RelaySceneManager.instance.ProjectLoaded += OnProjectLoaded;
        }
    }

    private void OnDestroy()
    {
        if (RelaySceneManager.instance != null)
        {
            RelaySceneManager.instance.ProjectLoaded -= OnProjectLoaded;
        }
    }

    protected virtual void OnProjectLoaded(RelayProject project)
    {
        if (BeamNetwork.InRoom && BeamNetwork.IsMasterClient)
        {
            Hashtable properties = new Hashtable();
            properties[RelaySceneManager.networkProjectKey] = project.Info;
            BeamNetwork.CurrentRoom.SetCustomProperties(properties);
        }
        else
        {
            CheckNetworkProject();
        }
    }

    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
        if (propertiesThatChanged.ContainsKey(RelaySceneManager.networkProjectKey))
        {
            NetworkProjectIsLoaded = false;
            NetworkProjectChanged?.Invoke();
            CheckNetworkProject();
        }
    }

    // The shared project is loaded here when the open project has its name and is fully loaded.
    protected virtual void CheckNetworkProject()
    {
        RelaySceneManager sceneManager = RelaySceneManager.instance;
        Hashtable networkProject = BeamNetwork.CurrentRoom?.CustomProperties[RelaySceneManager.networkProjectKey] as Hashtable;
        NetworkProjectIsLoaded = networkProject != null && sceneManager.ProjectIsLoaded &&
            sceneManager.currentProject.Name == (string)networkProject["name"];
        if (NetworkProjectIsLoaded)
        {
            NetworkProjectLoaded?.Invoke(sceneManager.currentProject);
        }
    }
}
