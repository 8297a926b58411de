/*
 * Turns on Beam offline mode, on enable when startOnEnable is set, and creates a room named MyRoom
 * once the connected-to-master callback arrives.
 */
using BeamNetworking;
using UnityEngine;


public class LocalSessionStarter : MonoBehaviourBeamCallbacks
{
    public bool startOnEnable = true;

    public override void OnEnable() {
        base.OnEnable();
        if (startOnEnable) StartLocalSession();
    }

    public void StartLocalSession() {
        BeamNetwork.OfflineMode = true;
    }

    public override void OnConnectedToMaster() {
        base.OnConnectedToMaster();
        BeamNetwork.CreateRoom("MyRoom", null, null); // Create a room with default settings and the name MyRoom.
    }
}
