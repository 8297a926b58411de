// Stand-in for VRTK (VRTK): marks what part of the player an object is.
using UnityEngine;

namespace VRTK
{
    public class VRTK_PlayerObject : MonoBehaviour
    {
        public enum ObjectTypes
        {
            Null, CameraRig, Headset, Controller, Pointer, Highlighter, Collider
        }

        public ObjectTypes objectType;
    }
}
