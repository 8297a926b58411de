/*
 * Respawns the local user once a VRTK SDK setup has loaded, checking every frame until then. It
 * then sets the local user's transform to the inherited pos and rot and force-teleports there
 * through the first VRTK_BasicTeleport found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;


public class RelayNetworkUserManager : NetworkUserManager
{
    public override void RespawnLocalUser()
    {
        StartCoroutine(WaitToRespawn());
    }

    protected virtual IEnumerator WaitToRespawn()
    {
        while (VRTK_SDKManager.GetLoadedSDKSetup() == null)
        {
            yield return null;
        }
        RespawnLocalVRTKUser();
    }

    protected virtual void RespawnLocalVRTKUser()
    {
        if (localUser != null)
        {
            localUser.transform.position = pos;
            localUser.transform.rotation = rot;
        }
        UnityEngine.Object.FindObjectOfType<VRTK_BasicTeleport>().ForceTeleport(pos, rot);
    }
}
