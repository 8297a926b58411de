/*
 * Drives the simulated VR rig end to end by setting keys and mouse axes, stepping frames and
 * asserting the result. The areas covered are grabbing, the grab pointer's layout and layers,
 * networked grab and snap messages, controller focus, keypad controller events, rig movement and
 * fall protection. The shared helpers place a cube just ahead of the right hand so that both touch
 * and the pointer reach it. They also record outgoing RPC_IO_ calls and read the hand's view ID
 * and the local player's shirt colour. Most tests end by asserting that the inherited errors
 * collection is empty, so any error logged along the way fails them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeamNetworking;
using UnityEngine;
using VRTK;
using Xunit;
using static System.FormattableString;
using Object = UnityEngine.Object;

public class InteractionTests : WorkspaceTest
{
    /// <summary>
    /// The right controller is looked up through VRTK_DeviceFinder on every read rather than
    /// cached.
    /// </summary>
    static GameObject Hand => VRTK_DeviceFinder.GetControllerRightHand();
    /// <summary>
    /// The simulator's camera rig is found in the scene on every read; J33 checks that it is the
    /// object named "[VRSimulator_CameraRig]".
    /// </summary>
    static Transform Rig => SDK_PSimInputSimulator.FindInScene().transform;

    // A 0.1 cube 0.15 ahead of the right hand: the hand's pointer ray meets it and its cursor touches it.
    static GameObject Cube(params Type[] components)
    {
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.SetActive(false);
        cube.transform.localScale = Vector3.one * 0.1f;
        // The cube is 0.15 along the hand's z axis and 0.1 wide, so its near face sits 0.1 from
        // the hand; J27 expects the pointer cursor at exactly that distance.
        cube.transform.position = Hand.transform.TransformPoint(new Vector3(0, 0, 0.15f));
        foreach (Type type in components) cube.AddComponent(type);
        cube.SetActive(true);
        // Two frames pass before returning, so callers can assert on touch and pointer state
        // straight away.
        Frames(2);
        return cube;
    }

    // The RPC_IO_ calls sent, as "name argument target".
    static List<string> SentRpcs()
    {
        List<string> sent = new List<string>();
        // The handler is added to the static RpcSent event and never removed, so the list keeps
        // filling for the rest of the test. Only the first argument is kept, which gives the
        // hand's view ID for grabs and the zone's name for snaps.
        BeamNetwork.RpcSent += (view, method, target, args) => { if (method.StartsWith("RPC_IO_")) sent.Add($"{method} {args[0]} {target}"); };
        return sent;
    }

    /// <summary>
    /// This is the right hand's BeamView ID as text, which is what the grab and drop RPCs carry as
    /// their first argument.
    /// </summary>
    static string HandID => Hand.GetComponent<BeamView>().ViewID.ToString();

    static Color ShirtColour(float alpha)
    {
        // Color is a struct, so setting alpha on this copy leaves the player's tshirtColor
        // unchanged.
        Color colour = Object.FindObjectOfType<RelayNetworkPlayer>().tshirtColor;
        colour.a = alpha;
        return colour;
    }

    /// <summary>
    /// Space shows GrabManager's laser. With the box centred 3 along the pointer's z and 0.5 below
    /// it, the unit cube's near face is at 2.5, which is where the laser ends.
    /// </summary>
    [Fact]
    public void J26_SpaceShowsTheLaserAndClicksGrabTurnScaleAndDrop()
    {
        GrabManager manager = Object.FindObjectOfType<GrabManager>();
        Transform pointer = manager.transform;
        LineRenderer laser = manager.GetComponent<LineRenderer>();
        GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.transform.position = pointer.TransformPoint(new Vector3(0, -0.5f, 3));
        GrabbableObject grabbable = box.AddComponent<GrabbableObject>();
        Material material = box.GetComponent<Renderer>().material;
        Color colour = material.color;
        Frames(1);
        Assert.False(laser.enabled);

        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Assert.True(laser.enabled);
        Near(pointer.TransformPoint(new Vector3(0, -0.5f, 0)), laser.GetPosition(0));
        Near(pointer.TransformPoint(new Vector3(0, -0.5f, 2.5f)), laser.GetPosition(1));
        // A click while the laser is shown grabs the box. The box then reports it is not grabbable
        // and takes the shirt colour at full alpha.
        Press(KeyCode.Mouse0);
        Input.SetKey(KeyCode.Space, false);
        Assert.False(grabbable.IsGrabbable());
        Assert.True(ShirtColour(1) == material.color);

        Press(KeyCode.RightArrow);
        // One right-arrow press turns the box by degreeOfRotation about y. One up-arrow press
        // scales it from 1 to 1 + scaleFactor.
        Assert.Equal(manager.degreeOfRotation, box.transform.eulerAngles.y, 3);
        Press(KeyCode.UpArrow);
        Near(Vector3.one * (1 + manager.scaleFactor), box.transform.localScale);
        // The box's offset in pointer space is taken before walking. After half a second of W it
        // still holds that offset, and it has moved past z 3.
        Vector3 offset = pointer.InverseTransformPoint(box.transform.position);
        Hold(KeyCode.W, 0.5f);
        Near(pointer.TransformPoint(offset), box.transform.position);
        Assert.True(box.transform.position.z > 3);

        // A second click drops the box: it is grabbable again, its original colour is back and the
        // laser is hidden.
        Press(KeyCode.Mouse0);
        Assert.True(grabbable.IsGrabbable());
        Assert.True(colour == material.color);
        Assert.False(laser.enabled);
        Assert.Empty(errors);
    }

    /// <summary>
    /// The VRTK pointer, touch and grab are wired to named GrabPointer pieces. The cursor is the
    /// hit point's first child: it sits at standardLength with nothing ahead, and at 0.1 once the
    /// cube is in front.
    /// </summary>
    [Fact]
    public void J27_TheGrabPointerCursorShortensWhileHoldingAndHidesTheHeldLayers()
    {
        GrabPointer pointer = Hand.GetComponent<GrabPointer>();
        Transform hitPoint = Hand.transform.Find("GrabPointer_Container/GrabPointer_HitPoint");
        Assert.Same(hitPoint, Hand.GetComponent<VRTK_Pointer>().customOrigin);
        Assert.Equal("GrabPointer_ObjectInteractor_Collider", Hand.GetComponent<VRTK_InteractTouch>().customColliderContainer.name);
        Assert.Equal("GrabPointer_ObjectInteractor_AttachPoint", Hand.GetComponent<VRTK_InteractGrab>().controllerAttachPoint.name);
        Near(Hand.transform.TransformPoint(new Vector3(0, 0, pointer.standardLength)), hitPoint.GetChild(0).position);

        GameObject box = Cube(typeof(VRTK_InteractableObject));
        // The part is given its own layer, 4, so the test can check that it is restored separately
        // from the box's.
        GameObject part = new GameObject("Part") { layer = 4 };
        part.transform.SetParent(box.transform, false);
        Near(Hand.transform.TransformPoint(new Vector3(0, 0, 0.1f)), hitPoint.GetChild(0).position);

        Input.SetKey(KeyCode.F, true);
        Frames(1);
        Assert.Same(box, Hand.GetComponent<VRTK_InteractGrab>().GetGrabbedObject());
        // While F holds the box, the pointer length switches to grabLength, and both the box and
        // its child move to layer 2. On release each goes back to its own layer: 0, the default
        // for a new object, and 4.
        Assert.Equal(pointer.grabLength, pointer.pointerLength);
        Assert.Equal(new[] { 2, 2 }, new[] { box.layer, part.layer });
        Input.SetKey(KeyCode.F, false);
        Frames(1);
        Assert.Null(Hand.GetComponent<VRTK_InteractGrab>().GetGrabbedObject());
        Assert.Equal(new[] { 0, 4 }, new[] { box.layer, part.layer });

        // A reset builds the pointer anew, here round a custom cursor that has no collider.
        pointer.customCursor = new GameObject("Custom");
        pointer.ResetPointerObjects();
        Frames(1);
        // After the reset the custom cursor object itself becomes the hit point's first child.
        Assert.Same(pointer.customCursor.transform, Hand.transform.Find("GrabPointer_Container/GrabPointer_HitPoint").GetChild(0));
        Assert.Empty(errors);
    }

    /// <summary>
    /// A child attached after the grab has started is moved to layer 2 as well. On release the box
    /// returns to 5 and the child to 4, so each gets back the layer it had when it was hidden.
    /// </summary>
    [Fact]
    public void GrabPointerHidesPartsAddedWhileHeldAndGivesBackTheirOwnLayers()
    {
        GameObject box = Cube(typeof(VRTK_InteractableObject));
        box.layer = 5;
        Input.SetKey(KeyCode.F, true);
        Frames(1);
        GameObject part = new GameObject("Part") { layer = 4 };
        part.transform.SetParent(box.transform, false);
        Frames(1);
        Assert.Equal(2, part.layer);
        Input.SetKey(KeyCode.F, false);
        Frames(1);
        Assert.Equal(new[] { 5, 4 }, new[] { box.layer, part.layer });
    }

    [Fact]
    public void J28_AFakeGrabIsReleasedAfterDropTime()
    {
        GameObject box = Cube(typeof(VRTK_InteractableObject), typeof(GrabAttach_Fake));
        // With dropTime 0.5, the grab still holds after 25 frames of F and is gone 10 frames
        // later, even though F is never released.
        box.GetComponent<GrabAttach_Fake>().dropTime = 0.5f;
        VRTK_InteractableObject interactable = box.GetComponent<VRTK_InteractableObject>();
        Input.SetKey(KeyCode.F, true);
        Frames(25);
        Assert.True(interactable.IsGrabbed());
        Frames(10);
        Assert.False(interactable.IsGrabbed());
        Assert.Empty(errors);
    }

    [Fact]
    public void J29_GrabsAndSnapsOfAnIOViewAreToldToTheOthers()
    {
        List<string> sent = SentRpcs();
        // Adding the IOView and the BeamView makes the grab and snap events of this interactable
        // send RPC_IO_ messages.
        GameObject box = Cube(typeof(Rigidbody), typeof(BeamView), typeof(VRTK_InteractableObject), typeof(IOView));
        VRTK_InteractableObject interactable = box.GetComponent<VRTK_InteractableObject>();
        BeamView view = box.GetComponent<BeamView>();
        Assert.False(interactable.isKinematic);
        // Left kinematic as a copy another player owned would be.
        box.GetComponent<Rigidbody>().isKinematic = true;

        Input.SetKey(KeyCode.F, true);
        Frames(1);
        Assert.True(interactable.IsGrabbed());
        // Grabbing makes the local player the view's owner. The transfer that follows targets the
        // current owner while the box is held, and isKinematic must still read true afterwards.
        Assert.Same(BeamNetwork.LocalPlayer, view.Owner);
        view.TransferOwnership(BeamNetwork.LocalPlayer);
        Assert.True(interactable.isKinematic);
        Input.SetKey(KeyCode.F, false);
        Frames(1);
        // After the drop, isKinematic reads false even though the body was set kinematic before
        // the grab.
        Assert.False(interactable.isKinematic);

        VRTK_SnapDropZone zone = new GameObject("Zone").AddComponent<VRTK_SnapDropZone>();
        zone.ForceSnap(box);
        Assert.True(interactable.IsInSnapDropZone());
        zone.ForceUnsnap();
        string hand = HandID;
        // The messages are expected in this exact order and all go to Others. Grab and drop carry
        // the hand's view ID, while snap and unsnap carry the zone's name.
        Assert.Equal(new[] { $"RPC_IO_Grabbed {hand} Others", $"RPC_IO_Dropped {hand} Others", "RPC_IO_Snapped Zone Others", "RPC_IO_Unsnapped Zone Others" }, sent);

        // The session restarts, so the box now belongs to another player: a snap its owner does not
        // confirm is undone for the box alone, and not at all once the box has left the zone.
        BeamNetwork.OfflineMode = false;
        // Switching OfflineMode off and then on again is what restarts the session.
        BeamNetwork.OfflineMode = true;
        Frames(2);
        SuperDropZone super = new GameObject("Super").AddComponent<SuperDropZone>();
        VRTK_InteractableObject other = Cube(typeof(VRTK_InteractableObject)).GetComponent<VRTK_InteractableObject>();
        // Both cubes are snapped into the SuperDropZone. After 40 frames only the box, the one
        // with a foreign owner and an IOView, has been taken out; the plain cube stays snapped.
        super.ForceSnap(box);
        super.ForceSnap(other.gameObject);
        Frames(40);
        Assert.False(interactable.IsInSnapDropZone());
        Assert.True(other.IsInSnapDropZone());
        // The box is snapped into the plain zone and unsnapped again before the 40 frames pass.
        // Nothing should then act on it or log an error.
        zone.ForceSnap(box);
        zone.ForceUnsnap();
        Frames(40);
        Assert.Empty(errors);
    }

    [Fact]
    public void J30_SelectingATransformableTakesItInTheOwnersColourAndCarriesIt()
    {
        OpenProject("p");
        List<string> sent = SentRpcs();
        GameObject transformable = Manager.CreateNewTransformableObject().Mono.gameObject;
        GameObject part = GameObject.CreatePrimitive(PrimitiveType.Cube);
        part.transform.SetParent(transformable.transform, false);
        part.transform.localScale = Vector3.one * 0.1f;
        // The transformable is moved, not the part, so the part's 0.1 cube ends up 0.15 ahead of
        // the hand, just as Cube places it.
        transformable.transform.position = Hand.transform.TransformPoint(new Vector3(0, 0, 0.15f));
        Material material = part.GetComponent<Renderer>().material;
        Frames(2);

        // Holding the left mouse button selects the touched transformable. The local player takes
        // ownership and the part is tinted with the shirt colour at half alpha.
        Input.SetKey(KeyCode.Mouse0, true);
        Frames(1);
        Assert.Same(BeamNetwork.LocalPlayer, transformable.GetComponent<BeamView>().Owner);
        Assert.True(ShirtColour(0.5f) == material.color);
        Vector3 offset = Hand.transform.InverseTransformPoint(part.transform.position);
        Hold(KeyCode.W, 0.5f);
        Near(Hand.transform.TransformPoint(offset), part.transform.position);
        Assert.True(part.transform.position.z > 0);
        Input.SetKey(KeyCode.Mouse0, false);
        Frames(1);
        // Releasing the button returns the part to white. It also sends the same grab and drop
        // messages as a VRTK grab, carrying the hand's ID.
        Assert.True(Color.white == material.color);
        Assert.Equal(new[] { $"RPC_IO_Grabbed {HandID} Others", $"RPC_IO_Dropped {HandID} Others" }, sent);

        // A pause of the transform sync that a disable cut short waits again once enabled.
        bool owned = false;
        // The condition is false when tracking is suspended and only becomes true after the object
        // has been disabled and enabled. Synchronization reaching UnreliableOnChange therefore
        // shows the wait was taken up again.
        transformable.GetComponent<NetworkTransformableObject>().SuspendTracking(() => owned);
        transformable.SetActive(false);
        transformable.SetActive(true);
        owned = true;
        Frames(2);
        Assert.Equal(ViewSynchronization.UnreliableOnChange, transformable.GetComponent<BeamView>().Synchronization);
        Assert.Empty(errors);
    }

    /// <summary>
    /// R is the focus button. While the hand touches the box, pressing R focuses its handler.
    /// </summary>
    [Fact]
    public void J31_TheFocusButtonFocusesTheTouchedHandlerElseTheFallbackAndActionsUnfocus()
    {
        PlayerFocusProvider provider = PlayerFocusProvider.instance;
        GameObject box = Cube(typeof(VRTK_InteractableObject), typeof(TransformableObject), typeof(ControllerFocusHandler));
        ControllerFocusHandler handler = box.GetComponent<ControllerFocusHandler>();
        List<string> log = new List<string>();
        handler.OnFocus.AddListener(() => log.Add("focus"));
        handler.OnUnfocus.AddListener(() => log.Add("unfocus"));

        Press(KeyCode.R);
        Assert.True(handler.IsFocused);
        // A second press unfocuses, and the log shows exactly one focus event and one unfocus
        // event. Turning off unfocusOnSecondFocusButtonPress lets a second press keep the focus.
        Press(KeyCode.R);
        Assert.False(provider.IsFocused);
        Assert.Equal(new[] { "focus", "unfocus" }, log);
        handler.unfocusOnSecondFocusButtonPress = false;
        Press(KeyCode.R);
        Press(KeyCode.R);
        Assert.True(handler.IsFocused);

        // A teleport to the rig's own position still counts as a teleport and drops the focus.
        // Each pass of the loop then refocuses and checks that a grab with F, or a select with
        // Mouse0, drops it too.
        Rig.GetComponent<VRTK_BasicTeleport>().ForceTeleport(Rig.position);
        Assert.False(handler.IsFocused);
        foreach (KeyCode action in new[] { KeyCode.F, KeyCode.Mouse0 })
        {
            Press(KeyCode.R);
            Assert.True(handler.IsFocused);
            Press(action);
            Assert.False(handler.IsFocused);
        }

        provider.fallback = new GameObject("Fallback").AddComponent<ControllerFocusHandler>();
        // Moving the box 1 up takes it out of the hand's reach, so R falls through to the
        // provider's fallback handler.
        box.transform.position += Vector3.up;
        Frames(2);
        Press(KeyCode.R);
        Assert.True(provider.fallback.IsFocused);
        // ForceFocus moves focus from the fallback to the handler. Disabling a focused handler
        // clears the focus on both the handler and the provider.
        provider.ForceFocus(handler);
        Assert.True(handler.IsFocused);
        Assert.False(provider.fallback.IsFocused);
        provider.ForceUnfocus();
        Assert.False(provider.IsFocused || handler.IsFocused);
        provider.ForceFocus(handler);
        handler.enabled = false;
        Assert.False(provider.IsFocused || handler.IsFocused);
        Assert.Empty(errors);
    }

    [Fact]
    public void FocusGoesToTheTransformedThenTheTouchedThenTheHoveredHandlerThenTheFallback()
    {
        PlayerFocusProvider provider = PlayerFocusProvider.instance;
        ControllerFocusHandler fallback = provider.fallback = new GameObject("Fallback").AddComponent<ControllerFocusHandler>();
        ControllerFocusHandler hovered = new GameObject("Menu").AddComponent<ControllerFocusHandler>();
        GameObject button = new GameObject("Button");
        button.transform.SetParent(hovered.transform);
        // The hovered button carries no handler of its own, so the Menu handler can only be
        // reached through the button's parent.
        Hand.GetComponent<VRTK_UIPointer>().pointerEventData.hovered.Add(button);
        ControllerFocusHandler touched = Cube(typeof(VRTK_InteractableObject), typeof(TransformableObject), typeof(ControllerFocusHandler)).GetComponent<ControllerFocusHandler>();

        ControllerFocusHandler FocusedByButton()
        {
            Press(KeyCode.R);
            // Single throws unless exactly one handler is focused, so every press must focus one
            // handler and only one. The forced unfocus resets the state for the next press.
            ControllerFocusHandler focused = new[] { fallback, hovered, touched }.Single(h => h.IsFocused);
            provider.ForceUnfocus();
            return focused;
        }

        // The priority order is transforming, then touching, then UI hover, then the fallback.
        // With touch off, the hovered menu wins; while Mouse0 holds the cube, it wins again
        // through transforming.
        Assert.Same(touched, FocusedByButton());
        touched.focusIfTouching = false;
        Assert.Same(hovered, FocusedByButton());
        Input.SetKey(KeyCode.Mouse0, true);
        Frames(1);
        Assert.Same(touched, FocusedByButton());
        touched.focusIfTransforming = false;
        Assert.Same(hovered, FocusedByButton());
        hovered.focusIfUIHovering = false;
        Assert.Same(fallback, FocusedByButton());
    }

    [Fact]
    public void FocusStaysWhereTheHandlerDoesNotAllowUnfocusing()
    {
        ControllerFocusHandler handler = Cube(typeof(VRTK_InteractableObject), typeof(TransformableObject), typeof(ControllerFocusHandler)).GetComponent<ControllerFocusHandler>();
        // All three unfocus flags are cleared, so the teleport, the grab and the select that
        // follow must each leave the focus in place.
        handler.unfocusOnTeleport = handler.unfocusOnGrab = handler.unfocusOnTransform = false;
        Press(KeyCode.R);
        Rig.GetComponent<VRTK_BasicTeleport>().ForceTeleport(Rig.position);
        Press(KeyCode.F);
        Press(KeyCode.Mouse0);
        Assert.True(handler.IsFocused);
    }

    [Fact]
    public void J32_KeypadKeysRaiseTheControllerEventsInStageOrder()
    {
        FakeControllerEvents fake = Hand.GetComponent<FakeControllerEvents>();
        VRTK_ControllerEvents events = Hand.GetComponent<VRTK_ControllerEvents>();
        List<string> log = new List<string>();
        // Every alias is subscribed for both its start and its end event. Each entry is logged as
        // the alias, + or -, and the button pressure.
        foreach (VRTK_ControllerEvents.ButtonAlias alias in Enum.GetValues<VRTK_ControllerEvents.ButtonAlias>())
        {
            foreach (bool start in new[] { true, false })
            {
                // Invariant formatting keeps the pressure as 0.5 rather than a culture-specific
                // form such as 0,5.
                events.SubscribeToButtonAliasEvent(alias, start, (s, e) => log.Add(Invariant($"{alias}{(start ? '+' : '-')}{e.buttonPressure}")));
            }
        }
        string Stages(KeyCode key)
        {
            Press(key);
            string stages = string.Join(" ", log);
            log.Clear();
            return stages;
        }

        // Keypad keys raise no events until useKeyboardInput is set.
        Assert.Equal("", Stages(KeyCode.Keypad1));
        fake.useKeyboardInput = true;
        // A press walks up the stages: touch at 0.01, press at 0.5 and click at 1. It then comes
        // back down in reverse, with every end event at 0. The touchpad and both buttons have no
        // click stage, and the start menu has only its press.
        Assert.Equal("TriggerTouch+0.01 TriggerPress+0.5 TriggerClick+1 TriggerClick-0 TriggerPress-0 TriggerTouch-0", Stages(KeyCode.Keypad1));
        Assert.Equal("GripTouch+0.01 GripPress+0.5 GripClick+1 GripClick-0 GripPress-0 GripTouch-0", Stages(KeyCode.Keypad2));
        Assert.Equal("TouchpadTouch+0.01 TouchpadPress+0.5 TouchpadPress-0 TouchpadTouch-0", Stages(KeyCode.Keypad3));
        Assert.Equal("ButtonOneTouch+0.01 ButtonOnePress+0.5 ButtonOnePress-0 ButtonOneTouch-0", Stages(KeyCode.Keypad4));
        Assert.Equal("ButtonTwoTouch+0.01 ButtonTwoPress+0.5 ButtonTwoPress-0 ButtonTwoTouch-0", Stages(KeyCode.Keypad5));
        Assert.Equal("StartMenuPress+0.5 StartMenuPress-0", Stages(KeyCode.Keypad6));
        Assert.Empty(errors);
    }

    [Fact]
    public void J33_TheSimulatorRigMovesTurnsAndDrivesTheRightController()
    {
        Transform rig = GameObject.Find("[VRSimulator_CameraRig]").transform;
        Assert.Same(rig, Rig);
        SDK_PSimInputSimulator simulator = rig.GetComponent<SDK_PSimInputSimulator>();
        Transform neck = rig.Find("Neck"), camera = neck.GetChild(0);
        Vector3 start = rig.position;
        Hold(KeyCode.W, 1);
        // One second of W moves the rig playerMoveMultiplier forward. Holding LeftShift makes the
        // next second move twice that, for a total of three times.
        Near(start + Vector3.forward * simulator.playerMoveMultiplier, rig.position, 1e-3f);
        Input.SetKey(KeyCode.LeftShift, true);
        Hold(KeyCode.W, 1);
        Input.SetKey(KeyCode.LeftShift, false);
        Near(start + Vector3.forward * simulator.playerMoveMultiplier * 3, rig.position, 1e-3f);

        // A Mouse X of 2 held for one frame turns the rig to 5 degrees about y.
        Input.SetAxis("Mouse X", 2);
        Frames(1);
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(5, rig.eulerAngles.y, 3);
        // A strong Mouse Y in either direction clamps the neck's pitch. 79 is 79 degrees down, and
        // 281 is 360 − 79, the same limit upward.
        foreach (float pitch in new[] { 79f, 281f })
        {
            Input.SetAxis("Mouse Y", pitch > 180 ? 100 : -100);
            Frames(1);
            Assert.Equal(pitch, neck.eulerAngles.x, 3);
        }
        Input.SetAxis("Mouse Y", 0);
        // Escape unlocks and shows the cursor, and a click locks it again. The hand then sits at
        // controllerPosition in the camera's space.
        Press(KeyCode.Escape);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Press(KeyCode.Mouse0);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Near(camera.TransformPoint(simulator.controllerPosition), Hand.transform.position);

        VRTK_ControllerEvents events = Hand.GetComponent<VRTK_ControllerEvents>();
        KeyCode[] keys = { simulator.triggerAlias, simulator.gripAlias, simulator.touchpadAlias, simulator.buttonOneAlias, simulator.buttonTwoAlias, simulator.startMenuAlias };
        // Each alias key is pressed alone in turn. Only its own pressed flag may read true.
        for (int i = 0; i < keys.Length; i++)
        {
            Input.SetKey(keys[i], true);
            Frames(1);
            bool[] pressed = { events.triggerPressed, events.gripPressed, events.touchpadPressed, events.buttonOnePressed, events.buttonTwoPressed, events.startMenuPressed };
            Assert.Equal(Enumerable.Range(0, keys.Length).Select(j => j == i), pressed);
            Input.SetKey(keys[i], false);
            Frames(1);
        }

        Behaviour[] parts = { events, Hand.GetComponent<VRTK_InteractGrab>(), Hand.GetComponent<VRTK_InteractUse>(), Hand.GetComponent<VRTK_Pointer>(), Hand.GetComponent<VRTK_UIPointer>() };
        // Pause disables the controller events, grab, use, pointer and UI pointer, and stops
        // walking. Resume re-enables all five.
        simulator.Pause();
        Assert.All(parts, part => Assert.False(part.enabled));
        Vector3 paused = rig.position;
        Hold(KeyCode.W, 0.5f);
        Near(paused, rig.position);
        simulator.Resume();
        Assert.All(parts, part => Assert.True(part.enabled));

        // Where looking needs a key held, the mouse turns the rig while it is held.
        Press(KeyCode.Escape);
        simulator.mouseMovementInput = SDK_PSimInputSimulator.MouseInputMode.RequiresButtonPress;
        Press(KeyCode.Mouse0);
        Input.SetKey(simulator.mouseMovementKey, true);
        Input.SetAxis("Mouse X", 2);
        Frames(1);
        Input.SetAxis("Mouse X", 0);
        Input.SetKey(simulator.mouseMovementKey, false);
        // 10 is the earlier 5 degrees plus another 5 from this frame, taken with the movement key
        // held.
        Assert.Equal(10, rig.eulerAngles.y, 3);
        Assert.Empty(errors);
    }

    [Fact]
    public void J34_TheBodyEnteringFallProtectionIsTeleportedToTheRespawnPoint()
    {
        Transform respawn = new GameObject("Respawn").transform;
        // The respawn point is off to the side at (5, 0, 5), so a teleport there is easy to tell
        // from walking.
        respawn.position = new Vector3(5, 0, 5);
        GameObject volume = GameObject.CreatePrimitive(PrimitiveType.Cube);
        volume.GetComponent<Collider>().isTrigger = true;
        volume.transform.localScale = Vector3.one * 0.4f;
        // The 0.4 trigger volume sits 1 ahead of the hand, in the hand's path as the rig walks
        // forward.
        volume.transform.position = Hand.transform.TransformPoint(new Vector3(0, 0, 1));
        volume.AddComponent<FallProtection>().respawnPoint = respawn;
        Vector3 start = Rig.position;
        // Walking on, the right hand passes through the volume (above the body): no teleport.
        Hold(KeyCode.W, 0.5f);
        // Half a second of W carries the rig 2.5 forward with no teleport.
        Near(start + Vector3.forward * 2.5f, Rig.position, 1e-3f);

        // Moving the volume onto the rig's own position puts the body inside it, and two frames
        // later the rig stands at the respawn point.
        volume.transform.position = Rig.position;
        Frames(2);
        Near(respawn.position, Rig.position);
        Assert.Empty(errors);
    }

    [Fact]
    public void J35_FollowVRTKHeadsetFollowsTheHeadset()
    {
        Transform headset = VRTK_DeviceFinder.HeadsetTransform();
        Transform follower = new GameObject("Follower", typeof(FollowVRTKHeadset)).transform;
        Vector3 start = headset.position;
        // Mouse X stays at 2 throughout the walk, so the headset both turns and moves. A follower
        // that matched only the position would fail the rotation check.
        Input.SetAxis("Mouse X", 2);
        Hold(KeyCode.W, 0.5f);
        Assert.True((headset.position - start).magnitude > 1);
        Near(headset.position, follower.position);
        Assert.True(headset.rotation == follower.rotation);
    }

    [Fact]
    public void SuspendedTrackingResumesOnlyWhenEveryConditionHolds()
    {
        GameObject box = Cube(typeof(BeamView), typeof(VRTK_InteractableObject), typeof(IOView), typeof(NetworkTransformableObject));
        BeamView view = box.GetComponent<BeamView>();
        // The same check runs on both components' SuspendTracking. Two conditions are registered
        // on the same view.
        foreach (Action<Func<bool>> suspend in new Action<Func<bool>>[] { box.GetComponent<IOView>().SuspendTracking, box.GetComponent<NetworkTransformableObject>().SuspendTracking })
        {
            bool first = false, second = false;
            suspend(() => first);
            suspend(() => second);
            Frames(2);
            // With only the first condition true, synchronization stays Off. It returns to
            // UnreliableOnChange only once the second is true as well.
            first = true;
            Frames(2);
            Assert.Equal(ViewSynchronization.Off, view.Synchronization);
            second = true;
            Frames(2);
            Assert.Equal(ViewSynchronization.UnreliableOnChange, view.Synchronization);
        }

        // An ownership request suspends the IOView's tracking until the requester owns it.
        view.TransferOwnership(BeamNetwork.LocalPlayer);
        // The transfer switches synchronization off at once. It comes back two frames later, when
        // the local player owns the view.
        Assert.Equal(ViewSynchronization.Off, view.Synchronization);
        Frames(2);
        Assert.Equal(ViewSynchronization.UnreliableOnChange, view.Synchronization);
    }
}
