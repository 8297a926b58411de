// Stand-in for VRTK (VRTK): scene search helpers.
using UnityEngine;

namespace VRTK
{
    public static class VRTK_SharedMethods
    {
        // The GameObject of the first T in the loaded scenes, inactive ones included; searchPath is not supported.
        public static GameObject FindEvenInactiveGameObject<T>(string searchPath = null, bool searchAllScenes = false) where T : Component
        {
            T[] found = Object.FindObjectsOfType<T>(true);
            return found.Length > 0 ? found[0].gameObject : null;
        }
    }
}
