// Stand-in for VRTK (VRTK): base of a controller SDK, asked by VRTK_ControllerEvents which buttons are held.
using UnityEngine;

namespace VRTK
{
    public abstract class SDK_BaseController
    {
        public abstract bool IsButtonPressed(GameObject controller, string button);
    }
}
