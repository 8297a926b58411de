// Stand-in for VRTK (VRTK): the controller SDK of the loaded setup.
namespace VRTK
{
    public static class VRTK_SDK_Bridge
    {
        public static SDK_BaseController GetControllerSDK()
        {
            VRTK_SDKSetup setup = VRTK_SDKManager.GetLoadedSDKSetup();
            return setup != null ? setup.controllerSDK : null;
        }
    }
}
