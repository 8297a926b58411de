/*
 * Invokes exactly one of two UnityEvents depending on whether the local client is the master
 * client. This happens once on enable and again on every master client switch.
 */
using UnityEngine;
using UnityEngine.Events;
using BeamNetworking;

/// <summary>
/// Links UnityEvents to a call up for the local client
/// </summary>
public class MasterClientEvents : MonoBehaviourBeamCallbacks {

    public UnityEvent onIsMasterClient;
    public UnityEvent onIsNotMasterClient;

    public override void OnEnable() {
        base.OnEnable();
        if(BeamNetwork.IsMasterClient) {
            onIsMasterClient.Invoke();
        }
        else {
            onIsNotMasterClient.Invoke();
        }
    }

    /// <summary>
    /// The newMasterClient argument is not consulted; BeamNetwork.IsMasterClient alone decides
    /// which event fires.
    /// </summary>
    public override void OnMasterClientSwitched(Player newMasterClient) {
        base.OnMasterClientSwitched(newMasterClient);
        if (BeamNetwork.IsMasterClient) {
            onIsMasterClient.Invoke();
        }
        else {
            onIsNotMasterClient.Invoke();
        }
    }
}
