using UnityEngine;
using BeamNetworking;

/// <summary>
/// Spawns the local user's networked avatar when the room is joined.
/// </summary>
public class NetworkUserManager : MonoBehaviourBeamCallbacks
{
    public GameObject localUser;
    public Vector3 pos;
    public Quaternion rot = Quaternion.identity;
    public string playerPrefab = "RelayNetworkPlayer";

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        localUser = BeamNetwork.Instantiate(playerPrefab, pos, rot);
        RespawnLocalUser();
    }

    public virtual void RespawnLocalUser()
    {
        localUser.transform.SetPositionAndRotation(pos, rot);
    }
}
