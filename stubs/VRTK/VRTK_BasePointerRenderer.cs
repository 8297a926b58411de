// Stand-in for VRTK (VRTK): base of a pointer's renderer; subclasses draw and rebuild their pointer objects.
using UnityEngine;

namespace VRTK
{
    public abstract class VRTK_BasePointerRenderer : MonoBehaviour
    {
        public abstract void ResetPointerObjects();
    }
}
