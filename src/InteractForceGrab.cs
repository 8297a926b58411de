using UnityEngine;
using VRTK;

/// <summary>
/// On a controller: makes its VRTK grab take or let go of a given object, as when another client's
/// controller grabbed it.
/// </summary>
public class InteractForceGrab : MonoBehaviour
{
    public virtual void ForceGrab(VRTK_InteractableObject interactableObject)
    {
        VRTK_InteractGrab grab = GetComponent<VRTK_InteractGrab>();
        if (grab.GetGrabbedObject() == interactableObject.gameObject)
        {
            return;
        }
        grab.ForceRelease();
        GetComponent<VRTK_InteractTouch>().ForceTouch(interactableObject.gameObject);
        grab.AttemptGrab();
    }

    public virtual void StopForceGrab(VRTK_InteractableObject interactableObject)
    {
        VRTK_InteractGrab grab = GetComponent<VRTK_InteractGrab>();
        if (grab.GetGrabbedObject() == interactableObject.gameObject)
        {
            grab.ForceRelease();
        }
    }
}
