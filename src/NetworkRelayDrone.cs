/*
 * Mirrors a RelayDrone's control state on every client. Local ControlTaken and ControlReleased
 * events become buffered RPCs to all clients, the sender included, and each client then records
 * the controlling actor and tints the drone's indicators.
 */
using UnityEngine;
using BeamNetworking;

public class NetworkRelayDrone : MonoBehaviourBeam
{
    public RelayDrone drone;
    /// <summary>
    /// Actor number of the controlling player, or -1 while nobody controls the drone.
    /// </summary>
    public int controller = -1;

    private void OnEnable()
    {
        drone.ControlTaken += OnControlTaken;
        drone.ControlReleased += OnControlReleased;
    }

    private void OnDisable()
    {
        drone.ControlTaken -= OnControlTaken;
        drone.ControlReleased -= OnControlReleased;
    }

    private void OnControlTaken()
    {
        if (!beamView.IsMine)
        {
            // Ownership moves to whoever takes control, so this client owns the drone it steers.
            beamView.TransferOwnership(BeamNetwork.LocalPlayer);
        }

        beamView.RPC(nameof(RPC_OnControlTaken), RpcTarget.AllBuffered, BeamNetwork.LocalPlayer.ActorNumber);
    }

    private void OnControlReleased()
    {
        beamView.RPC(nameof(RPC_OnControlReleased), RpcTarget.AllBuffered, BeamNetwork.LocalPlayer.ActorNumber);
    }

    [BeamRPC]
    private void RPC_OnControlTaken(int controller)
    {
        drone.controlling = true;
        this.controller = controller;
        // The controller's shirt colour replaces the red that RelayDrone.TakeControl set locally.
        Color droneColor = ((float[])BeamNetwork.CurrentRoom.GetPlayer(controller).CustomProperties[RelayNetworkPlayer.tshirtColorKey]).ToColor();
        ColorSetter.SetColorRecursive(drone.droneControllingIndicator, droneColor, null, false);
        drone.onScreenControllingIndicator.color = droneColor;
        drone.onScreenControllingIndicator.gameObject.SetActive(true);
    }

    [BeamRPC]
    private void RPC_OnControlReleased(int controller)
    {
        drone.controlling = false;
        this.controller = -1;
        ColorSetter.SetColorRecursive(drone.droneControllingIndicator, Color.white, null, false);
        drone.onScreenControllingIndicator.gameObject.SetActive(false);
    }
}
