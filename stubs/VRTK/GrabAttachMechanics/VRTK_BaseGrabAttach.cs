// Stand-in for VRTK (VRTK.GrabAttachMechanics): base of a grab attach mechanic used by VRTK_InteractableObject on grab and release.
using UnityEngine;

namespace VRTK.GrabAttachMechanics
{
    public abstract class VRTK_BaseGrabAttach : MonoBehaviour
    {
        // tracked: the object follows the attach point while held; kinematic: it is made kinematic while held.
        protected internal bool tracked;
        protected bool climbable;
        protected internal bool kinematic;

        protected virtual void Awake() => Initialise();

        protected abstract void Initialise();

        public virtual bool StartGrab(GameObject grabbingObject, GameObject givenGrabbedObject, Rigidbody givenControllerAttachPoint) => true;

        public virtual void StopGrab(bool applyGrabbingObjectVelocity) { }
    }
}
