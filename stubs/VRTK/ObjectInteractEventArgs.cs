// Stand-in for VRTK (VRTK): arguments of a controller's touch, grab and select events.
using UnityEngine;

namespace VRTK
{
    public struct ObjectInteractEventArgs
    {
        public GameObject target;
    }

    public delegate void ObjectInteractEventHandler(object sender, ObjectInteractEventArgs e);
}
