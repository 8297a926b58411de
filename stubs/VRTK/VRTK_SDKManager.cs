// Stand-in for VRTK (VRTK): the loaded VRTK_SDKSetup and the behaviours switched off and on when it changes.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public static class VRTK_SDKManager
    {
        private static VRTK_SDKSetup loadedSetup;
        private static readonly List<Behaviour> toggledBehaviours = new List<Behaviour>();

        // A destroyed setup counts as not loaded.
        public static VRTK_SDKSetup GetLoadedSDKSetup() => loadedSetup != null ? loadedSetup : null;

        // With no setup loaded yet, an enabled behaviour is switched off so that it starts when one loads.
        public static void AttemptAddBehaviourToToggleOnLoadedSetupChange(Behaviour behaviour)
        {
            if (!toggledBehaviours.Contains(behaviour))
            {
                toggledBehaviours.Add(behaviour);
            }
            if (GetLoadedSDKSetup() == null && behaviour.enabled)
            {
                behaviour.enabled = false;
            }
        }

        public static void AttemptRemoveBehaviourToToggleOnLoadedSetupChange(Behaviour behaviour) => toggledBehaviours.Remove(behaviour);

        internal static void SetLoadedSetup(VRTK_SDKSetup setup)
        {
            if (GetLoadedSDKSetup() == setup)
            {
                return;
            }
            loadedSetup = setup;
            toggledBehaviours.RemoveAll(b => b == null);
            // A copy, as toggling may register more behaviours.
            List<Behaviour> behaviours = new List<Behaviour>(toggledBehaviours);
            foreach (Behaviour behaviour in behaviours)
            {
                behaviour.enabled = false;
            }
            if (setup != null)
            {
                foreach (Behaviour behaviour in behaviours)
                {
                    if (behaviour != null)
                    {
                        behaviour.enabled = true;
                    }
                }
            }
        }
    }
}
