using System;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRTK;
using BeamNetworking;

/// <summary>
/// The program's start. It does the engine's part: it builds the root objects that the
/// workspace's scene holds, with the project's own classes, and runs frames until standard input
/// closes.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.Reset();
        BuildWorkspace();

        bool running = true;
        new Thread(() =>
        {
            while (Console.In.ReadLine() != null) { }
            running = false;
        }) { IsBackground = true }.Start();

        while (running)
        {
            EngineHost.Frame();
            Thread.Sleep(16);
        }
    }

    /// <summary>
    /// Builds the workspace as the engine would load it from its scene: every object is made
    /// inactive and wired first, then activated, so Awake and OnEnable see a complete scene.
    /// </summary>
    public static void BuildWorkspace()
    {
        // Scene management and its interface.
        GameObject workspace = Root("Workspace");
        RelaySceneManager sceneManager = workspace.AddComponent<RelaySceneManager>();
        workspace.AddComponent<RelayWorkspaceUIManager>();
        workspace.AddComponent<PlayerFocusProvider>();
        workspace.AddComponent<NetworkManager_OLD>();

        GameObject loading = Child(workspace, "LoadingPage");
        loading.AddComponent<Animator>();
        sceneManager.loadingPage = loading.AddComponent<LoadingPage>();

        GameObject feedback = Child(workspace, "FeedbackText");
        sceneManager.feedbackText = feedback.AddComponent<FeedbackText>();
        sceneManager.feedbackText.text = feedback.AddComponent<TextMeshProUGUI>();

        GameObject recents = Child(workspace, "RecentProjects");
        RecentProjectsList recentsList = recents.AddComponent<RecentProjectsList>();
        recentsList.demoListItem = Child(recents, "Item");
        recentsList.demoListItem.AddComponent<ListItem>().text = recentsList.demoListItem.AddComponent<TextMeshProUGUI>();
        recentsList.demoListItem.SetActive(false);
        recentsList.feedbackText = Child(recents, "NoRecents");
        recentsList.feedbackText.AddComponent<TextMeshProUGUI>().text = "No recent projects";

        // The simulator rig: a body, a neck with the headset camera, and two hands.
        GameObject rig = Root("[VRSimulator_CameraRig]");
        rig.AddComponent<SDK_PSimInputSimulator>();
        rig.AddComponent<VRTK_BasicTeleport>();
        GameObject body = Child(rig, "BodyCollider");
        body.AddComponent<CapsuleCollider>();
        body.AddComponent<VRTK_PlayerObject>().objectType = VRTK_PlayerObject.ObjectTypes.Collider;
        GameObject neck = Child(rig, "Neck");
        neck.transform.localPosition = new Vector3(0, 1.7f, 0);
        GameObject headset = Child(neck, "Camera");
        headset.tag = "MainCamera";
        headset.AddComponent<Camera>();
        headset.AddComponent<LineRenderer>();
        headset.AddComponent<GrabManager>();
        GameObject leftHand = Hand(rig, "LeftHand");
        GameObject rightHand = Hand(rig, "RightHand");

        // The loaded VRTK setup names the rig's parts and the simulator's controller SDK.
        GameObject sdkManager = Root("[VRTK_SDKManager]");
        VRTK_SDKSetup setup = sdkManager.AddComponent<VRTK_SDKSetup>();
        setup.playArea = rig.transform;
        setup.headset = headset.transform;
        setup.leftHand = leftHand;
        setup.rightHand = rightHand;
        setup.controllerSDK = new SDK_PSimController();

        // The local session and the user's avatar at the spawn point.
        GameObject spawnPoint = Root("SpawnPoint");
        spawnPoint.transform.position = new Vector3(0, 0, -2);
        GameObject session = Root("Session");
        RelayNetworkUserManager userManager = session.AddComponent<RelayNetworkUserManager>();
        userManager.pos = spawnPoint.transform.position;
        userManager.rot = spawnPoint.transform.rotation;
        session.AddComponent<LocalSessionStarter>();

        foreach (GameObject root in new[] { workspace, spawnPoint, rig, sdkManager, session })
        {
            root.SetActive(true);
        }
    }

    private static GameObject Root(string name)
    {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// A simulated hand with the controller components the code looks up; its view lets other
    /// clients name it in RPCs.
    /// </summary>
    private static GameObject Hand(GameObject rig, string name)
    {
        GameObject hand = Child(rig, name);
        hand.AddComponent<SDK_PSimControllerSimulator>();
        hand.AddComponent<BeamView>();
        hand.AddComponent<VRTK_ControllerEvents>();
        hand.AddComponent<FakeControllerEvents>();
        hand.AddComponent<VRTK_InteractTouch>();
        hand.AddComponent<VRTK_InteractGrab>();
        hand.AddComponent<VRTK_InteractUse>();
        hand.AddComponent<VRTK_Pointer>();
        hand.AddComponent<VRTK_UIPointer>();
        hand.AddComponent<InteractTransform>();
        hand.AddComponent<InteractForceGrab>();
        hand.AddComponent<GrabPointer>();
        return hand;
    }
}
