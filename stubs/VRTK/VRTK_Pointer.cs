// Stand-in for VRTK (VRTK): a controller pointer's settings (origin and renderer); it casts nothing itself.
using UnityEngine;

namespace VRTK
{
    public class VRTK_Pointer : MonoBehaviour
    {
        public Transform customOrigin;
        public VRTK_BasePointerRenderer pointerRenderer;
    }
}
