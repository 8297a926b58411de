// Stand-in for VRTK (VRTK): a VR rig setup naming its play area, headset, hands and controller SDK; loaded while enabled.
using UnityEngine;

namespace VRTK
{
    public class VRTK_SDKSetup : MonoBehaviour
    {
        // Null means this component's own transform.
        public Transform playArea;
        public Transform headset;
        public GameObject leftHand;
        public GameObject rightHand;
        public SDK_BaseController controllerSDK;

        protected virtual void OnEnable() => VRTK_SDKManager.SetLoadedSetup(this);

        protected virtual void OnDisable()
        {
            if (VRTK_SDKManager.GetLoadedSDKSetup() == this)
            {
                VRTK_SDKManager.SetLoadedSetup(null);
            }
        }
    }
}
