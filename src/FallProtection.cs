/*
 * When a VRTK player collider enters this trigger, the first VRTK_BasicTeleport found in the scene
 * force-teleports the player to the respawn point's position and rotation. With no teleporter,
 * nothing happens.
 */
using UnityEngine;
using VRTK;

public class FallProtection : MonoBehaviour
{
    public Transform respawnPoint;

    void OnTriggerEnter(Collider other)
    {
        var hit = other.GetComponent<VRTK_PlayerObject>();
        if (hit != null && hit.objectType == VRTK_PlayerObject.ObjectTypes.Collider)
        {
            ResetPlayer();
        }
    }

    void ResetPlayer()
    {
        var teleport = GameObject.FindObjectOfType<VRTK_BasicTeleport>();
        if (teleport != null)
        {
            teleport.ForceTeleport(respawnPoint.position, respawnPoint.rotation);
        }
    }
}
