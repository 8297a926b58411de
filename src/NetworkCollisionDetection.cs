/*
 * Shares the Detect flag across the network. The owner's change goes to the other clients as a
 * buffered RPC, so later joiners receive it too, and a receiver applies it without sending it on.
 */
using UnityEngine;
using BeamNetworking;

public class NetworkCollisionDetection : CollisionDetection
{
    private BeamView beamView;

    private void Awake()
    {
        if (beamView == null)
        {
            beamView = GetComponent<BeamView>();
        }
    }

    public override bool Detect
    {
        get => base.Detect;
        set
        {
            base.Detect = value;
            if (beamView.IsMine)
            {
                beamView.RPC(nameof(RPC_Detect), RpcTarget.OthersBuffered, value);
            }
        }
    }

    [BeamRPC]
    private void RPC_Detect(bool detect)
    {
        Detect = detect;
    }
}
