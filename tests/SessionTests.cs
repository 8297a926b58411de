/*
 * Checks the workspace's networking in BeamNetwork's offline room: the local user's spawn, the
 * avatar's shirt and status as the room's shared project changes, master-client events, RPC
 * routing and buffering, ownership transfer, protocol round-trips, replicated button clicks and
 * the rebuilding of scene objects from their RPCs. Probe logs the RPCs and callbacks a view
 * delivers to it, and Record collects every RpcSent notification. Several tests end by leaving the
 * room (OfflineMode = false) to check behaviour outside a session.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeamNetworking;
using UnityEngine;
using UnityEngine.UI;
using VRTK;
using Xunit;

public class SessionTests : WorkspaceTest
{
    [Fact]
    public void J11_LocalSessionSpawnsTheUserAtTheSpawnPoint()
    {
        // The workspace starts in offline mode with a single local player who is also the master
        // client.
        Assert.True(BeamNetwork.OfflineMode);
        Assert.True(BeamNetwork.IsConnected);
        Assert.Equal("MyRoom", BeamNetwork.CurrentRoom.Name);
        Assert.Equal(1, BeamNetwork.LocalPlayer.ActorNumber);
        Assert.Same(BeamNetwork.LocalPlayer, BeamNetwork.MasterClient);

        RelayNetworkPlayer[] players = Object.FindObjectsOfType<RelayNetworkPlayer>();
        Assert.Single(players);
        Assert.True(players[0].beamView.IsMine);
        Vector3 spawn = GameObject.Find("SpawnPoint").transform.position;
        Assert.Equal(spawn, players[0].transform.position);
        Assert.NotNull(VRTK_SDKManager.GetLoadedSDKSetup());
        // The simulated VR rig must also be placed at the spawn point.
        Assert.Equal(spawn, SDK_PSimInputSimulator.FindInScene().transform.position);
        Assert.Empty(errors);
    }

    // A test's stand-in for another script on a view: records its RPCs and callbacks.
    public class Probe : MonoBehaviourBeamCallbacks, IOnBeamViewOwnerChange, IBeamOwnershipCallbacks
    {
        public List<string> log = new List<string>();
        [BeamRPC] void Ping(string s, int n) => log.Add(s + n);
        void Pong(string s) => log.Add(s);
        public void OnOwnerChange(Player n, Player p) => log.Add("change");
        public void OnOwnershipRequest(BeamView v, Player p) => log.Add("request " + v.name);
        public void OnOwnershipTransfered(BeamView v, Player p) => log.Add("transfered " + v.name);
        /// <summary>
        /// Logs the changed property keys, comma-joined.
        /// </summary>
        public override void OnPlayerPropertiesUpdate(Player p, Hashtable c) => log.Add("props " + string.Join(",", c.Keys.Cast<object>()));
    }

    /// <summary>
    /// The avatar whose view belongs to the local player.
    /// </summary>
    static RelayNetworkPlayer LocalAvatar => Object.FindObjectsOfType<RelayNetworkPlayer>().First(p => p.beamView.IsMine);
    static Color Shirt(RelayNetworkPlayer p) => p.tshirt.GetComponent<Renderer>().material.color;
    static RelaySceneObjectMono Spawn() => RelaySceneManager.instance.CreateNewTransformableObject().Mono;

    /// <summary>
    /// The list fills as RPCs are sent after this call. The handler stays subscribed for the rest
    /// of the test.
    /// </summary>
    List<(BeamView view, string method, object target, object[] args)> Record()
    {
        var sent = new List<(BeamView, string, object, object[])>();
        BeamNetwork.RpcSent += (v, m, t, a) => sent.Add((v, m, t, a));
        return sent;
    }

    [Fact]
    public void J12_AvatarShowsShirtColourStatusAndMaster()
    {
        RelayNetworkPlayer player = LocalAvatar;
        RelayWorkspaceUIManager ui = RelayWorkspaceUIManager.instance;
        // The shirt colour is stored in the player's properties as RGBA floats.
        Assert.Equal(new[] { 1f, 0, 0, 1 }, (float[])BeamNetwork.LocalPlayer.CustomProperties["tshirtColor"]);
        // Before a project is loaded the shirt shows at half alpha.
        Assert.Equal(new Color(1, 0, 0, 0.5f), Shirt(player));
        Assert.Equal(RelayNetworkPlayerStatus.Joining, player.playerStatus);
        Assert.True(player.masterIndicator.activeSelf);
        Assert.False(player.nameplate.activeSelf);
        Assert.False(ui.NetworkProjectIsLoaded);

        var onChange = default((RelayNetworkPlayerStatus, bool, float));
        ui.NetworkProjectChanged += () => onChange = (player.playerStatus, ui.NetworkProjectIsLoaded, Shirt(player).a);
        OpenProject("P");

        Assert.Equal((RelayNetworkPlayerStatus.Paused, false, 0.5f), onChange);
        // Opening a project publishes its name under the room's "netproj" property.
        Assert.Equal("P", ((Hashtable)BeamNetwork.CurrentRoom.CustomProperties["netproj"])["name"]);
        Assert.Equal(RelayNetworkPlayerStatus.Active, player.playerStatus);
        Assert.Equal((int)RelayNetworkPlayerStatus.Active, BeamNetwork.LocalPlayer.CustomProperties["playerStatus"]);
        Assert.True(ui.NetworkProjectIsLoaded);
        Assert.Equal(Color.red, Shirt(player));
        Assert.Empty(errors);
    }

    [Fact]
    public void PlayerStatusFollowsTheRoomsSharedProject()
    {
        OpenProject("P");
        RelayNetworkPlayer player = LocalAvatar;
        Room room = BeamNetwork.CurrentRoom;

        // A room property other than "netproj" leaves the status unchanged.
        room.SetCustomProperties(new Hashtable { ["other"] = 1 });
        Assert.Equal(RelayNetworkPlayerStatus.Active, player.playerStatus);

        // When the room names a different project, the local player is paused and no longer counts
        // as having the shared project loaded.
        room.SetCustomProperties(new Hashtable { ["netproj"] = new Hashtable { ["name"] = "Q" } });
        Assert.Equal(RelayNetworkPlayerStatus.Paused, player.playerStatus);
        Assert.False(RelayWorkspaceUIManager.instance.NetworkProjectIsLoaded);
        Assert.Empty(errors);
    }

    [Fact]
    public void J13_MasterClientEventsTellTheRoleOnEnable()
    {
        GameObject go = new GameObject("Host only");
        // The object is inactive while the listeners are added, so that the first enable reports
        // the role to them.
        go.SetActive(false);
        MasterClientEvents events = go.AddComponent<MasterClientEvents>();
        int master = 0, notMaster = 0;
        events.onIsMasterClient.AddListener(() => master++);
        events.onIsNotMasterClient.AddListener(() => notMaster++);
        go.SetActive(true);
        Assert.Equal((1, 0), (master, notMaster));

        // Out of the session the local user is no longer the master.
        BeamNetwork.OfflineMode = false;
        go.SetActive(false);
        // Re-enabling reports the role again, now as not master.
        go.SetActive(true);
        Assert.Equal((1, 1), (master, notMaster));
    }

    [Fact]
    public void J14_RpcsRunByTargetAndOwnershipAndPropertiesAreTold()
    {
        GameObject go = new GameObject("V", typeof(BeamView), typeof(Probe));
        BeamView view = go.GetComponent<BeamView>();
        Probe probe = go.GetComponent<Probe>();
        var sent = Record();

        view.RPC("Ping", RpcTarget.All, "a", 1);
        view.RPC("Ping", RpcTarget.AllBuffered, "b", 2);
        view.RPC("Ping", RpcTarget.Others, "c", 3);
        view.RPC("Ping", RpcTarget.OthersBuffered, "d", 4);
        view.RPC("Ping", BeamNetwork.LocalPlayer, "e", 5);
        // Others targets skip the local player, so only a1, b2 and e5 run here. Every call is
        // still reported as sent.
        Assert.Equal(new[] { "a1", "b2", "e5" }, probe.log);
        Assert.Equal(new object[] { RpcTarget.All, RpcTarget.AllBuffered, RpcTarget.Others, RpcTarget.OthersBuffered, BeamNetwork.LocalPlayer },
            sent.Select(s => s.target));
        // Only the Buffered targets are kept in the room's buffer for this view.
        Assert.Equal(new[] { RpcTarget.AllBuffered, RpcTarget.OthersBuffered },
            BeamNetwork.CurrentRoom.BufferedRpcs.Where(r => r.ViewID == view.ViewID).Select(r => r.Target));

        view.RPC("Pong", RpcTarget.All, "f");
        // The unmarked Pong produces exactly one error and never reaches the probe.
        Assert.Contains("No [BeamRPC] method Pong", Assert.Single(errors));
        Assert.Equal(3, probe.log.Count);

        probe.log.Clear();
        // Ownership callbacks reach the probe only after it is registered as a callback target.
        view.AddCallbackTarget(probe);
        view.TransferOwnership(BeamNetwork.LocalPlayer);
        // The second transfer to the player who already owns the view adds nothing to the log.
        view.TransferOwnership(BeamNetwork.LocalPlayer);
        BeamNetwork.LocalPlayer.SetCustomProperties(new Hashtable { ["k"] = 1 });
        Assert.Equal(new[] { "request V", "change", "transfered V", "props k" }, probe.log);
    }

    [Fact]
    public void BufferedRpcsAreDroppedWithTheirObjectAndNoneAreSentOutOfARoom()
    {
        RelaySceneObjectMono a = Spawn(), b = Spawn(), c = Spawn();
        // b is a child of a, so destroying a also removes b and its buffered RPCs.
        b.transform.parent = a.transform;
        IEnumerable<int> Buffered() => BeamNetwork.CurrentRoom.BufferedRpcs.Select(r => r.ViewID).Distinct();
        Assert.Equal(new[] { a.beamView.ViewID, b.beamView.ViewID, c.beamView.ViewID }, Buffered());

        a.Destroy();
        Frames(1);
        Assert.Equal(new[] { c.beamView.ViewID }, Buffered());

        Probe probe = c.gameObject.AddComponent<Probe>();
        var sent = Record();
        // The room is kept before leaving it, to inspect its buffer afterwards.
        Room room = BeamNetwork.CurrentRoom;
        BeamNetwork.OfflineMode = false;
        c.beamView.RPC("Ping", RpcTarget.AllBuffered, "a", 1);
        Assert.Empty(probe.log);
        // Out of a room the RPC neither runs locally nor is sent, and the buffer keeps only c's
        // earlier entry.
        Assert.Empty(sent);
        Assert.Single(room.BufferedRpcs);
    }

    [Fact]
    public void OwnershipFollowsTheOptionAndTheLinkedParent()
    {
        RelaySceneObjectMono fixedView = Spawn(), takeover = Spawn();
        // Only takeover uses Takeover. fixedView keeps its default ownership option.
        takeover.beamView.OwnershipTransfer = OwnershipOption.Takeover;
        // The session restarts: these views now belong to a player other than the local one.
        Player old = BeamNetwork.LocalPlayer;
        BeamNetwork.OfflineMode = false;
        // Leaving and re-entering the offline session gives a new local player, so both views now
        // belong to the old one.
        BeamNetwork.OfflineMode = true;
        Frames(2);
        Assert.NotSame(old, BeamNetwork.LocalPlayer);

        fixedView.beamView.TransferOwnership(BeamNetwork.LocalPlayer);
        takeover.beamView.TransferOwnership(BeamNetwork.LocalPlayer);
        // fixedView refuses the transfer and keeps its old owner, while takeover accepts it.
        Assert.Same(old, fixedView.beamView.Owner);
        Assert.True(takeover.beamView.IsMine);

        RelaySceneObjectMono a = Spawn(), b = Spawn();
        a.transform.parent = fixedView.transform;
        b.transform.parent = takeover.transform;
        // A view parented under a linked view takes that parent's owner, and a later transfer of
        // the parent carries the child along.
        Assert.Same(old, a.beamView.Owner);
        Assert.True(b.beamView.IsMine);
        takeover.beamView.TransferOwnership(old);
        Assert.Same(old, b.beamView.Owner);
        Assert.Empty(errors);
    }

    static void RoundTrip(IProtocol protocol)
    {
        var parameters = new Dictionary<byte, object> { [1] = "one", [2] = "two" };
        var eventData = new EventData();
        eventData.Code = 7;
        eventData.Parameters[eventData.SenderKey] = 300;
        eventData.Parameters[eventData.CustomDataKey] = "data";
        var response = new OperationResponse { OperationCode = 3, ReturnCode = -2, DebugMessage = "oops", Parameters = parameters };
        var stream = new MemoryStream();
        protocol.SerializeEventData(stream, eventData);
        protocol.SerializeOperationRequest(stream, 5, parameters);
        protocol.SerializeOperationResponse(stream, response);
        protocol.Serialize(stream, (short)4);
        protocol.Serialize(stream, "bye");
        protocol.Serialize(stream, parameters);
        protocol.SerializeByte(stream, 9);
        protocol.SerializeInt(stream, -70000);

        // The stream is rewound so reading starts at the first message.
        stream.Position = 0;
        EventData e = protocol.DeserializeEventData(stream);
        Assert.Equal("7 300 data", $"{e.Code} {e.Sender} {e.CustomData}");
        OperationRequest request = protocol.DeserializeOperationRequest(stream);
        Assert.Equal(5, request.OperationCode);
        Assert.Equal(parameters, request.Parameters);
        OperationResponse r = protocol.DeserializeOperationResponse(stream);
        Assert.Equal("3 -2 oops", $"{r.OperationCode} {r.ReturnCode} {r.DebugMessage}");
        Assert.Equal(parameters, r.Parameters);
        DisconnectMessage d = protocol.DeserializeDisconnectMessage(stream);
        Assert.Equal("4 bye", $"{d.Code} {d.DebugMessage}");
        Assert.Equal(parameters, d.Parameters);
        Assert.Equal(9, protocol.DeserializeByte(stream));
        Assert.Equal(-70000, protocol.DeserializeInt(stream));
    }

    [Fact]
    public void J15_BFProtocolReadsBackWhatItWrites()
    {
        RoundTrip(new BFProtocol());

        // A type that no scene or message holds is refused, not built.
        var protocol = new BFProtocol();
        var stream = new MemoryStream();
        // System.Version is not a type the protocol accepts when reading, so deserializing it
        // throws instead of building an instance.
        protocol.Serialize(stream, new Dictionary<byte, object> { [1] = new System.Version(1, 2) });
        stream.Position = 0;
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => protocol.DeserializeEventData(stream));
    }

    [Fact]
    public void J15_MPProtocolReadsBackWhatItWrites() => RoundTrip(new MPProtocol());

    [Fact]
    public void J16_ButtonClickIsSentByPathAndItsReplayIsNot()
    {
        GameObject canvas = new GameObject("Canvas");
        GameObject panel = new GameObject("Panel");
        panel.transform.SetParent(canvas.transform);
        Button button = new GameObject("OK", typeof(Button)).GetComponent<Button>();
        button.transform.SetParent(panel.transform);
        // After adding ButtonsView the canvas has a BeamView, which the test uses to replay the
        // click.
        BeamView view = canvas.AddComponent<ButtonsView>().GetComponent<BeamView>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        var sent = Record();
        // The first argument of each click sent to Others: the button's path below the canvas.
        IEnumerable<object> SentToOthers() => sent.Where(s => s.target.Equals(RpcTarget.Others)).Select(s => s.args[0]);

        // One local click sends "Panel/OK", the path relative to the canvas.
        button.onClick.Invoke();
        Assert.Equal(new[] { "Panel/OK" }, SentToOthers());
        Assert.Equal("RPC_NetworkCanvas_ButtonClicked", sent[0].method);

        // Replaying the received call clicks the button locally but does not send it again.
        view.RPC(sent[0].method, RpcTarget.All, sent[0].args);
        Assert.Equal(2, clicks);
        Assert.Single(SentToOthers());

        button.onClick.Invoke();
        Assert.Equal(2, SentToOthers().Count());
        Assert.Empty(errors);
    }

    [Fact]
    public void J17_SceneObjectsAreSentAndBuiltOnceTheSharedProjectIsLoaded()
    {
        var sent = Record();
        RelaySceneObjectMono parent = Spawn(), child = Spawn();
        child.transform.parent = parent.transform;
        // The child's own RPCs: an initialize carrying the object's data, then a parent change
        // carrying the parent's ID, both buffered for others.
        var calls = sent.Where(s => s.view == child.beamView).ToList();
        Assert.Equal(new[] { "RPC_Initialize", "RPC_SetParent" }, calls.Select(s => s.method));
        Assert.All(calls, s => Assert.Equal(RpcTarget.OthersBuffered, s.target));
        Assert.Equal("RelaySceneObject_Transformable", ((Hashtable)calls[0].args[0])["type"]);
        Assert.Equal(parent.sceneObject.ID, calls[1].args[0]);
        Assert.Equal(calls.Select(s => s.method), BeamNetwork.CurrentRoom.BufferedRpcs.Where(r => r.ViewID == child.beamView.ViewID).Select(r => r.MethodName));
        // The parent's first sent call is its initialize data, replayed below to build its copy.
        object[] parentData = sent.First(s => s.view == parent.beamView).args;
        RelaySceneObject childObject = child.sceneObject;
        // Closing the scene removes the originals, so the copies built below are the only
        // instances.
        Manager.NewScene();
        Frames(1);

        // The receiving side: fresh instances of the prefab get the calls the owner sent.
        RelaySceneObjectMono Receive(params (string method, object[] args)[] rpcs)
        {
            // A fresh instance of the prefab, created by name, receives the recorded calls as
            // another client would.
            RelaySceneObjectMono mono = BeamNetwork.Instantiate("RelayTransformableObject", Vector3.zero, Quaternion.identity).GetComponent<RelaySceneObjectMono>();
            foreach (var rpc in rpcs) mono.beamView.RPC(rpc.method, RpcTarget.All, rpc.args);
            return mono;
        }
        RelaySceneObjectMono parentCopy = Receive(("RPC_Initialize", parentData));
        RelaySceneObjectMono childCopy = Receive(calls.Select(s => (s.method, s.args)).ToArray());
        // Without the shared project loaded, the copies neither build their scene objects nor
        // apply the parent.
        Frames(3);
        Assert.True(RelaySceneObject.IsNull(childCopy.sceneObject));
        Assert.Null(childCopy.transform.parent);

        // Once the project opens, the waiting calls take effect: the child is rebuilt with the
        // same object, name and ID, and is parented to the parent's copy.
        OpenProject("P");
        Frames(3);
        Assert.Equal(childObject, childCopy.sceneObject);
        Assert.Equal(childObject.Name, childCopy.name);
        Assert.Same(childCopy, Manager.currentScene.GetSceneObjectMono(childObject.ID));
        Assert.Same(parentCopy.transform, childCopy.transform.parent);

        // The parent that waited for the project is set once, not again on the next load.
        childCopy.transform.parent = null;
        // Switching "netproj" to another project and back makes the project unload and load again.
        Room room = BeamNetwork.CurrentRoom;
        Hashtable info = (Hashtable)room.CustomProperties["netproj"];
        room.SetCustomProperties(new Hashtable { ["netproj"] = new Hashtable { ["name"] = "Q" } });
        room.SetCustomProperties(new Hashtable { ["netproj"] = info });
        Frames(3);
        // The parent that had waited is not applied a second time after the reload.
        Assert.Null(childCopy.transform.parent);
        Assert.Empty(errors);
    }
}
