// Stand-in for VRTK (VRTK): a controller's use interaction; only switched on and off by the code.
using UnityEngine;

namespace VRTK
{
    public class VRTK_InteractUse : MonoBehaviour
    {
    }
}
