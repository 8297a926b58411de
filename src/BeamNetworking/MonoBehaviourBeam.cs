using UnityEngine;

namespace BeamNetworking {
    public class MonoBehaviourBeam : MonoBehaviour {
        private BeamView view;

        // Found when first used, so it works from any message, OnEnable included.
        public BeamView beamView {
            get {
                if (view == null) view = GetComponent<BeamView>();
                return view;
            }
        }
    }
}
