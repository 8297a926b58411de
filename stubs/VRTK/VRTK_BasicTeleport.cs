// Stand-in for VRTK (VRTK): teleports the loaded setup's play area, raising Teleported.
using UnityEngine;

namespace VRTK
{
    public struct DestinationMarkerEventArgs
    {
    }

    public delegate void TeleportEventHandler(object sender, DestinationMarkerEventArgs e);

    public class VRTK_BasicTeleport : MonoBehaviour
    {
        public event TeleportEventHandler Teleported;

        /// <summary>
        /// Unlike VRTK, no Teleporting event is raised first and the play area lands exactly on the
        /// destination, with no headset offset.
        /// </summary>
        public virtual void ForceTeleport(Vector3 destinationPosition, Quaternion? destinationRotation = null)
        {
            DestinationMarkerEventArgs e = new DestinationMarkerEventArgs();
            Transform playArea = VRTK_DeviceFinder.PlayAreaTransform();
            if (playArea != null)
            {
                playArea.position = destinationPosition;
                if (destinationRotation.HasValue)
                {
                    playArea.rotation = destinationRotation.Value;
                }
            }
            Teleported?.Invoke(this, e);
        }
    }
}
