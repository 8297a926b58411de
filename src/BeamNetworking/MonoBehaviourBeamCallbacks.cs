/*
 * Base for components that want BeamNetwork's session callbacks. Enabling registers the component
 * as a callback target and disabling removes it, so only enabled instances are called. Every
 * handler is empty until a subclass overrides it.
 */
using System.Collections;

namespace BeamNetworking {
    // Receives BeamNetwork's callbacks while enabled.
    public class MonoBehaviourBeamCallbacks : MonoBehaviourBeam {
        /// <summary>
        /// Overrides must call base.OnEnable, or the component is never registered and gets no
        /// callbacks.
        /// </summary>
        public virtual void OnEnable() {
            BeamNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable() {
            BeamNetwork.RemoveCallbackTarget(this);
        }

        public virtual void OnConnectedToMaster() {
        }

        public virtual void OnJoinedRoom() {
        }

        public virtual void OnMasterClientSwitched(Player newMasterClient) {
        }

        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) {
        }

        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) {
        }
    }
}
