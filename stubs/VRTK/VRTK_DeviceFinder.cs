// Stand-in for VRTK (VRTK): finds the headset, hands and play area of the loaded setup.
using UnityEngine;

namespace VRTK
{
    public static class VRTK_DeviceFinder
    {
        static VRTK_SDKSetup Setup => VRTK_SDKManager.GetLoadedSDKSetup();

        public static Transform HeadsetTransform() => Setup != null ? Setup.headset : null;
        public static Transform HeadsetCamera() => HeadsetTransform();
        /// <summary>
        /// getActual is ignored here; VRTK returns the actual controller, not its alias, when true.
        /// </summary>
        public static GameObject GetControllerLeftHand(bool getActual = false) => Setup != null ? Setup.leftHand : null;
        public static GameObject GetControllerRightHand(bool getActual = false) => Setup != null ? Setup.rightHand : null;

        public static Transform PlayAreaTransform()
        {
            VRTK_SDKSetup setup = Setup;
            return setup == null ? null : setup.playArea != null ? setup.playArea : setup.transform;
        }
    }
}
