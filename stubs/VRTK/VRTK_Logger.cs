// Stand-in for VRTK (VRTK): error logging with VRTK's common messages.
using UnityEngine;

namespace VRTK
{
    public static class VRTK_Logger
    {
        public enum CommonMessageKeys
        {
            REQUIRED_COMPONENT_MISSING_FROM_SCENE
        }

        public static void Error(string message) => Debug.LogError(message);

        // REQUIRED_COMPONENT_MISSING_FROM_SCENE takes (needing object, missing component, trailing text).
        public static string GetCommonMessage(CommonMessageKeys messageKey, params object[] parameters)
            => string.Format("{0} requires the `{1}` component to be available in the scene{2}", parameters);
    }
}
