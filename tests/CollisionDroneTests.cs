/*
 * Exercises part highlighting, collision-marker attachment, measurement endpoints and drone
 * control in the running scene. Helpers build bare parts or Manager scene objects, touch and grab
 * them with the right hand of the loaded VRTK setup, move the rig or a model's holder, call
 * Frames, and then read colliding and attached lists, outline and marker colours, buffered RPCs
 * and drone state. Save-and-reload checks match parts by scene-object ID rather than by reference.
 * Each test ends by asserting that errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using BeamNetworking;
using UnityEngine;
using UnityEngine.UI;
using VRTK;
using Xunit;

public class CollisionDroneTests : WorkspaceTest
{
    /// <summary>
    /// Components are added while the object is inactive, so Unity defers their Awake and OnEnable
    /// until SetActive(true), when the highlighter and both colours are already set. With scale 1
    /// and a unit BoxCollider, two parts overlap when their x values differ by less than 1.
    /// </summary>
    static CollisionDetection Part(string name, bool trigger, bool detect, float x)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, -20, 0);
        go.AddComponent<BeamView>();
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        NetworkCollisionDetection part = go.AddComponent<NetworkCollisionDetection>();
        part.highlighter = go.AddComponent<OutlineHighlighter>();
        part.primaryColliderColor = Color.red;
        part.secondaryColliderColor = Color.blue;
        go.SetActive(true);
        part.Detect = detect;
        return part;
    }

    /// <summary>
    /// Gives null while the outline is off, so an unlit part compares equal to null.
    /// </summary>
    static Color? Lit(Component part)
    {
        OutlineHighlighter h = part.GetComponent<OutlineHighlighter>();
        return h.highlighted ? h.outlineColor : (Color?)null;
    }

    static void MoveTo(Component c, float x)
    {
        c.transform.position = new Vector3(x, -20, 0);
        Frames(3);
    }

    [Fact]
    public void J18_PartsThatMeetListAndHighlightEachOther()
    {
        // A is a detecting trigger and B a non-detecting plain collider; at 5 apart they don't
        // overlap.
        CollisionDetection a = Part("A", true, true, 0), b = Part("B", false, false, 5);
        Frames(3);
        Assert.Null(Lit(a));
        // At x 0.5, B spans 0 to 1 and A spans -0.5 to 0.5, so each lists the other; the detecting
        // A shows primary red and B secondary blue.
        MoveTo(b, 0.5f);
        Assert.Equal(new[] { b }, a.collidingObjects);
        Assert.Equal(new[] { a }, b.collidingObjects);
        Assert.Equal(Color.red, Lit(a));
        Assert.Equal(Color.blue, Lit(b));
        MoveTo(b, 5);
        Assert.Empty(a.collidingObjects);
        Assert.Null(Lit(a));
        Assert.Null(Lit(b));

        // Records each RPC as (method, target, arguments). Turning on B's detection must send
        // RPC_Detect with true to OthersBuffered and keep it buffered.
        var sent = new List<(string, object, object[])>();
        BeamNetwork.RpcSent += (v, m, t, args) => sent.Add((m, t, args));
        b.Detect = true;
        Assert.Equal(("RPC_Detect", (object)RpcTarget.OthersBuffered), (sent[0].Item1, sent[0].Item2));
        Assert.Equal(true, sent[0].Item3[0]);
        Assert.Contains(BeamNetwork.CurrentRoom.BufferedRpcs, r => r.MethodName == "RPC_Detect" && r.Parameters[0].Equals(true));
        Assert.Empty(errors);
    }

    /// <summary>
    /// Below, a marker is white when idle or attached, yellow while held, and red when released
    /// unattached onto a part.
    /// </summary>
    static Color MarkerColor(CollisionDetector d) => d.collisionDetectorObject.GetComponent<Renderer>().material.color;

    static VRTK_InteractGrab Hand => VRTK_DeviceFinder.GetControllerRightHand().GetComponent<VRTK_InteractGrab>();

    /// <summary>
    /// Touch comes first because AttemptGrab only grabs the touched object; ForceTouch uses
    /// GetComponentInParent, so c may sit under the interactable.
    /// </summary>
    static void Grab(Component c)
    {
        Hand.GetComponent<VRTK_InteractTouch>().ForceTouch(c.gameObject);
        Hand.AttemptGrab();
        Frames(2);
    }

    /// <summary>
    /// Releasing and then dropping the touch leaves the hand holding and touching nothing before
    /// the next Grab.
    /// </summary>
    static void Release()
    {
        Hand.ForceRelease();
        Hand.GetComponent<VRTK_InteractTouch>().ForceStopTouching();
        Frames(2);
    }

    // Moves the rig so that the held object comes to the point.
    static void Carry(Component held, Vector3 to)
    {
        // The gap is measured once: held at (3,1,0) with target (0,0,-1), the rig moves by
        // (-3,-1,-1).
        SDK_PSimInputSimulator.FindInScene().transform.position += to - held.transform.position;
        Frames(4);
    }

    // A scene model whose transformable holder stands at x.
    CollisionDetection2 Model(float x)
    {
        // The Mono's parent is placed at height 1, and the first CollisionDetection2 below it is
        // returned.
        Transform holder = Manager.CreateNewSceneModel("Box").Mono.transform.parent;
        holder.position = new Vector3(x, 1, 0);
        Frames(3);
        return holder.GetComponentInChildren<CollisionDetection2>();
    }

    static void Move(Component part, Vector3 by)
    {
        part.transform.parent.position += by;
        Frames(4);
    }

    /// <summary>
    /// Any other Mono type makes this cast throw InvalidCastException.
    /// </summary>
    CollisionDetector Marker() => ((RelaySceneObjectMono_CollisionDetector)Manager.CreateNewCollisionDetector().Mono).collisionDetector;

    static string Id(Component c) => c.GetComponent<RelaySceneObjectMono>().sceneObject.ID;

    T Reload<T>(RelayProject project) where T : Object
    {
        // Assert.True stops the test if saving fails, before a scene that doesn't exist is loaded.
        Assert.True(Manager.SaveSceneAs("S"));
        Manager.LoadScene(project.GetScene("S"));
        Frames(4);
        return Object.FindObjectOfType<T>();
    }

    [Fact]
    public void J19_MarkerAttachesOnReleaseFollowsAndDetachesOnGrab()
    {
        RelayProject project = OpenProject("P", "Box");
        CollisionDetection2 part = Model(3);
        CollisionDetector cd = Marker();
        Frames(3);
        // Grabbing turns it yellow; carried onto the part, it lists the part as colliding, but a
        // held marker lights nothing.
        Assert.Equal(Color.white, MarkerColor(cd));
        Grab(cd);
        Assert.Equal(Color.yellow, MarkerColor(cd));
        Carry(cd, part.transform.position);
        Assert.Equal(new[] { part }, cd.collidingObjects);
        Assert.Null(Lit(part));
        Assert.Equal(Color.yellow, MarkerColor(cd));
        // Release on the part attaches it and turns it white; moving the holder one unit right
        // brings the marker along.
        Release();
        Assert.Same(part, cd.attachedTo);
        Assert.Equal(Color.white, MarkerColor(cd));
        Move(part, Vector3.right);
        Near(part.transform.position, cd.transform.position, 1e-3f);
        // Grabbing detaches it and clears the follow target; released at (0,0,-1), away from the
        // holder at (4,1,0), it stays loose.
        Grab(cd);
        Assert.Null(cd.attachedTo);
        Assert.Null(cd.customFollow.gameObjectToFollow);
        Carry(cd, Vector3.back);
        Release();
        Assert.Null(cd.attachedTo);
        // Bringing the part onto the loose marker makes both red; a grab and release then attaches
        // it.
        Move(part, cd.transform.position - part.transform.position);
        Assert.Equal(Color.red, MarkerColor(cd));
        Assert.Equal(Color.red, Lit(part));
        Grab(cd);
        Release();
        Assert.Same(part, cd.attachedTo);

        // Radius 0.3 gives scale 0.6 on each axis, twice the radius.
        cd.Radius = 0.3f;
        Assert.Equal(Vector3.one * 0.6f, cd.collisionDetectorObject.transform.localScale);
        // Attachment and radius survive the reload; after release at (-3,0,0), a second reload
        // keeps the marker detached.
        cd = Reload<CollisionDetector>(project);
        Assert.Equal(Id(part), Id(cd.attachedTo));
        Assert.Equal(0.3f, cd.Radius, 4);
        Grab(cd);
        Carry(cd, Vector3.left * 3);
        Release();
        Assert.Null(Reload<CollisionDetector>(project).attachedTo);
        Assert.Empty(errors);
    }

    [Fact]
    public void J20_MeasurementEndpointsAttachAndComeBackAfterLoad()
    {
        RelayProject project = OpenProject("P", "Box");
        CollisionDetection2[] parts = { Model(3), Model(-3) };
        MeasurementTool tool = Manager.CreateNewMeasurementTool().Mono.GetComponent<MeasurementTool>();
        // Each endpoint is carried 0.3 above its own part (at x 3 and -3) and must attach to it.
        for (int i = 0; i < 2; i++)
        {
            Grab(tool.endpoints[i]);
            Carry(tool.endpoints[i], parts[i].transform.position + Vector3.up * 0.3f);
            Release();
            Assert.Same(parts[i], tool.endpoints[i].attachedTo);
        }
        // After reload, local positions must return within 1e-3, each endpoint bound to the same
        // part ID.
        Vector3[] poses = tool.endpoints.Select(e => e.transform.localPosition).ToArray();
        tool = Reload<MeasurementTool>(project);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(Id(parts[i]), Id(tool.endpoints[i].attachedTo));
            Near(poses[i], tool.endpoints[i].transform.localPosition, 1e-3f);
        }
        Assert.Empty(errors);
    }

    RelayDrone Drone() => Manager.CreateNewDrone().Mono.GetComponent<RelayDrone>();

    static T Ctl<T>(RelayDrone d) where T : RelayDroneController => d.controllers.OfType<T>().Single();

    [Fact]
    public void J21_DroneControlCameraAndColour()
    {
        RelayDrone drone = Drone();
        var km = Ctl<RelayDroneController_KM>(drone);
        var vr = Ctl<RelayDroneController_VRTK>(drone);
        // With the VR controller off, taking control shows the keyboard-and-mouse indicator and
        // the on-screen one, and the VR control centre stays inactive.
        vr.enabled = false;
        drone.TakeControl();
        Assert.True(drone.onScreenControllingIndicator.gameObject.activeSelf);
        Assert.True(km.controllingIndicator.gameObject.activeSelf);
        Assert.False(vr.controlCenter.activeSelf);
        drone.ReleaseControl();
        Assert.False(drone.onScreenControllingIndicator.gameObject.activeSelf);
        Assert.False(km.controllingIndicator.gameObject.activeSelf);

        GameObject camera = drone.viewCamera.gameObject;
        Assert.False(camera.activeSelf);
        // km subscribes twice and vr once; after one km unsubscribe the camera stays on, and it
        // goes off after vr's, so km's second subscription doesn't keep it on.
        drone.SubscribeToDroneView(km);
        drone.SubscribeToDroneView(km);
        drone.SubscribeToDroneView(vr);
        drone.UnsubscribeToDroneView(km);
        Assert.True(camera.activeSelf);
        drone.UnsubscribeToDroneView(vr);
        Assert.False(camera.activeSelf);

        // A second drone must get another colour, shown on its on-screen colour indicator.
        RelayDrone second = Drone();
        Assert.NotEqual(drone.DroneColor, second.DroneColor);
        Assert.Equal(second.DroneColor, second.onScreenColorIndicator.color);
        Assert.Empty(errors);
    }

    [Fact]
    public void J22_KeyboardAndMouseFlight()
    {
        RelayDrone drone = Drone();
        Ctl<RelayDroneController_VRTK>(drone).enabled = false;
        var km = Ctl<RelayDroneController_KM>(drone);
        SDK_PSimInputSimulator sim = SDK_PSimInputSimulator.FindInScene().GetComponent<SDK_PSimInputSimulator>();
        GameObject headset = VRTK_DeviceFinder.HeadsetCamera().gameObject;
        // Taking control pauses the simulator, hides the headset, shows the control camera and
        // locks both pages; Escape undoes all of it.
        drone.TakeControl();
        Assert.True(sim.Paused && !headset.activeSelf && km.controlCamera.gameObject.activeSelf);
        Assert.False(PausePage.toggleable || RelayPlayerPage.toggleable);

        // Holding W for 1 moves the drone droneSpeed forward; a second hold with LeftShift adds
        // 1.5 times that, so the total is 2.5 times droneSpeed.
        Vector3 start = drone.transform.position;
        Hold(KeyCode.W, 1);
        Near(start + Vector3.forward * km.droneSpeed, drone.transform.position, 1e-3f);
        Input.SetKey(KeyCode.LeftShift, true);
        Hold(KeyCode.W, 1);
        Input.SetKey(KeyCode.LeftShift, false);
        Near(start + Vector3.forward * km.droneSpeed * 2.5f, drone.transform.position, 1e-3f);

        // Mouse X 4 for one frame must give yaw 5; Mouse Y -40 for three frames must stop at pitch
        // 79, the same limit as in the pitch test.
        Input.SetAxis("Mouse X", 4);
        Frames(1);
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(5, drone.transform.eulerAngles.y, 2);
        Input.SetAxis("Mouse Y", -40);
        Frames(3);
        Input.SetAxis("Mouse Y", 0);
        Assert.Equal(79, drone.transform.eulerAngles.x, 2);

        Press(KeyCode.Escape);
        Assert.False(drone.controlling);
        Assert.True(!sim.Paused && headset.activeSelf && !km.controlCamera.gameObject.activeSelf);
        Assert.True(PausePage.toggleable && RelayPlayerPage.toggleable);
        Assert.Empty(errors);
    }

    [Fact]
    public void J23_JoystickFlightFromTheControlCentre()
    {
        RelayDrone drone = Drone();
        Ctl<RelayDroneController_KM>(drone).enabled = false;
        GameObject centre = Ctl<RelayDroneController_VRTK>(drone).controlCenter;
        // Without the keyboard-and-mouse controller, the VR control centre opens at the scene
        // root, and its viewer shows the drone camera's texture.
        drone.TakeControl();
        Assert.True(centre.activeSelf);
        Assert.Null(centre.transform.parent);
        DroneViewer viewer = centre.GetComponentInChildren<DroneViewer>();
        Assert.Same(drone.viewCamera.targetTexture, viewer.rawImage.texture);

        // The left touchpad forward for 60 frames must move the drone over 0.1 along z; once it is
        // zeroed, the right touchpad right for 60 frames must bring yaw between 20 and 25.
        Vector3 start = drone.transform.position;
        VRTK_DeviceFinder.GetControllerLeftHand().GetComponent<VRTK_ControllerEvents>().touchpadAxis = new Vector2(0, 1);
        Frames(60);
        VRTK_DeviceFinder.GetControllerLeftHand().GetComponent<VRTK_ControllerEvents>().touchpadAxis = Vector2.zero;
        Frames(1);
        Assert.True(drone.transform.position.z - start.z > 0.1f);
        VRTK_DeviceFinder.GetControllerRightHand().GetComponent<VRTK_ControllerEvents>().touchpadAxis = new Vector2(1, 0);
        Frames(60);
        Assert.InRange(drone.transform.eulerAngles.y, 20, 25);

        // The viewer's button ends control, hides the centre and puts it back under the drone.
        viewer.GetComponentInChildren<Button>().onClick.Invoke();
        Assert.False(drone.controlling);
        Assert.False(centre.activeSelf);
        Assert.Same(drone.transform, centre.transform.parent);
        Assert.Empty(errors);
    }

    [Fact]
    public void J24_ControlIsSharedInThePlayersShirtColour()
    {
        RelayDrone drone = Drone();
        NetworkRelayDrone net = drone.GetComponent<NetworkRelayDrone>();
        // The shirt colour is the local player's float array under tshirtColorKey, turned into a
        // Color.
        Color shirt = ((float[])BeamNetwork.LocalPlayer.CustomProperties[RelayNetworkPlayer.tshirtColorKey]).ToColor();
        // Taking control sets controller to 1 and buffers RPC_OnControlTaken for AllBuffered with
        // 1; both indicators take the shirt colour.
        drone.TakeControl();
        Assert.True(drone.controlling);
        Assert.Equal(1, net.controller);
        Assert.Contains(BeamNetwork.CurrentRoom.BufferedRpcs, r => r.MethodName == "RPC_OnControlTaken" && r.Target == RpcTarget.AllBuffered && (int)r.Parameters[0] == 1);
        Assert.Equal(shirt, drone.onScreenControllingIndicator.color);
        Assert.Equal(shirt, drone.droneControllingIndicator.GetComponent<Renderer>().material.color);
        // Releasing sets controller to -1, whitens the drone indicator and buffers
        // RPC_OnControlReleased.
        drone.ReleaseControl();
        Assert.Equal(-1, net.controller);
        Assert.Equal(Color.white, drone.droneControllingIndicator.GetComponent<Renderer>().material.color);
        Assert.Contains(BeamNetwork.CurrentRoom.BufferedRpcs, r => r.MethodName == "RPC_OnControlReleased");
        Assert.Empty(errors);
    }

    DroneViewer Viewer(RelaySceneObject drone)
    {
        var viewer = Manager.CreateNewDroneViewer();
        // The drone ID is set before ReadFromSceneObject, so the read sees it.
        viewer.droneID = drone.ID;
        viewer.Mono.ReadFromSceneObject();
        return viewer.Mono.GetComponent<DroneViewer>();
    }

    [Fact]
    public void J25_DroneViewerShowsTheDroneAndCloses()
    {
        RelaySceneObject_Drone so = Manager.CreateNewDrone();
        RelayDrone drone = so.Mono.GetComponent<RelayDrone>();
        DroneViewer viewer = Viewer(so);
        // The viewer keeps the drone camera on; its button destroys the viewer, which Unity's
        // equality then reports as null, and the camera goes off.
        Assert.Same(drone.viewCamera.targetTexture, viewer.rawImage.texture);
        Assert.True(drone.viewCamera.gameObject.activeSelf);
        viewer.GetComponentInChildren<Button>().onClick.Invoke();
        Frames(2);
        Assert.True(viewer == null);
        Assert.False(drone.viewCamera.gameObject.activeSelf);
        // Disabling and re-enabling a new viewer turns the camera back on; destroying the drone's
        // scene object destroys the viewer too.
        viewer = Viewer(so);
        viewer.gameObject.SetActive(false);
        viewer.gameObject.SetActive(true);
        Assert.True(drone.viewCamera.gameObject.activeSelf);
        so.Mono.Destroy();
        Frames(2);
        Assert.True(viewer == null);
        Assert.Empty(errors);
    }

    [Fact]
    public void PartHighlightFollowsTheDetectingNeighbours()
    {
        CollisionDetection a = Part("A", true, true, 0), b = Part("B", true, false, 5), c = Part("C", true, false, 10);
        // A spans -0.5 to 0.5, B 0.4 to 1.4 and C 1.3 to 2.3, so C touches only B; since B doesn't
        // detect, C stays unlit.
        MoveTo(b, 0.9f);
        MoveTo(c, 1.8f);
        Assert.Equal(new Color?[] { Color.red, Color.blue, null }, new[] { Lit(a), Lit(b), Lit(c) });
        // Switching A off clears all three; with A and C detecting, B between them is blue and
        // both are red.
        a.Detect = false;
        Assert.Equal(new Color?[] { null, null, null }, new[] { Lit(a), Lit(b), Lit(c) });
        a.Detect = true;
        c.Detect = true;
        Assert.Equal(new Color?[] { Color.red, Color.blue, Color.red }, new[] { Lit(a), Lit(b), Lit(c) });
        // At 0.5, C overlaps both A and B, and both detecting parts stay red.
        MoveTo(c, 0.5f);
        Assert.Equal(Color.red, Lit(a));
        Assert.Equal(Color.red, Lit(c));
        Assert.Empty(errors);
    }

    [Fact]
    public void OnlyReleasedCollidingMarkersLightParts()
    {
        OpenProject("P", "Box");
        CollisionDetection2 part = Model(3);
        CollisionDetector m1 = Marker(), m2 = Marker();
        // m2 is set apart at (0,0,-1); the part is then brought onto m1, making both red.
        m2.transform.position = Vector3.back;
        Frames(3);
        Move(part, m1.transform.position - part.transform.position);
        Assert.Equal(Color.red, Lit(part));
        Assert.Equal(Color.red, MarkerColor(m1));
        // Held on the part, m2 is yellow and the red comes from m1; once released it attaches and
        // turns white.
        Grab(m2);
        Carry(m2, part.transform.position);
        Assert.Equal(Color.yellow, MarkerColor(m2));
        Assert.Equal(Color.red, Lit(part));
        Release();
        Assert.Same(part, m2.attachedTo);
        Assert.Equal(Color.white, MarkerColor(m2));
        Assert.Equal(Color.red, Lit(part));
        // With m1 held and m2 attached, the part is unlit: neither a held nor an attached marker
        // lights it.
        Grab(m1);
        Assert.Null(Lit(part));
        Assert.Equal(Color.yellow, MarkerColor(m1));
        Assert.Empty(errors);
    }

    [Fact]
    public void ReleaseAttachesToTheFirstPartAndGrabDetaches()
    {
        OpenProject("P", "Box");
        CollisionDetection2 a = Model(3), b = Model(-3);
        CollisionDetector m = Marker();
        // The marker goes onto A and B is moved onto it, so both collide with A listed first.
        Grab(m);
        Carry(m, a.transform.position);
        Move(b, m.transform.position - b.transform.position);
        Assert.Equal(new[] { a, b }, m.collidingObjects);
        // Release attaches to the first colliding part, records both as attached and empties
        // collidingObjects; moving B away drops it from attachedObjects only.
        Release();
        Assert.Same(a, m.attachedTo);
        Assert.Equal(new[] { a, b }, m.attachedObjects);
        Assert.Empty(m.collidingObjects);
        Move(b, Vector3.back * 3);
        Assert.Equal(new[] { a }, m.attachedObjects);
        Assert.Same(a, m.attachedTo);
        // Grabbing detaches, clears attachedObjects and lists A as a collision again.
        Grab(m);
        Assert.Null(m.attachedTo);
        Assert.Empty(m.attachedObjects);
        Assert.Equal(new[] { a }, m.collidingObjects);

        // A part that goes away while touched is no longer a collision to attach to.
        a.gameObject.SetActive(false);
        Assert.Empty(m.collidingObjects);
        Release();
        Assert.Null(m.attachedTo);
        Assert.Empty(errors);
    }

    [Fact]
    public void DronePitchIsHeldWithin79Degrees()
    {
        // Both controllers stay on; from pitch 85, beyond 79, three frames of Mouse Y 40 must
        // leave it at 85.
        RelayDrone drone = Drone();
        drone.TakeControl();
        drone.transform.rotation = Quaternion.Euler(85, 0, 0);
        Input.SetAxis("Mouse Y", 40);
        Frames(3);
        Assert.Equal(85, drone.transform.eulerAngles.x, 2);
        Input.SetAxis("Mouse Y", 0);
        // From level, the right touchpad held down for 240 frames must end exactly at the 79
        // limit.
        drone.transform.rotation = Quaternion.identity;
        VRTK_DeviceFinder.GetControllerRightHand().GetComponent<VRTK_ControllerEvents>().touchpadAxis = new Vector2(0, -1);
        Frames(240);
        Assert.Equal(79, drone.transform.eulerAngles.x, 2);
        drone.ReleaseControl();
        Assert.Empty(errors);
    }
}
