using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK.GrabAttachMechanics;
using VRTK;

/// <summary>
/// Grab attach that holds nothing physically and releases the object dropTime seconds after the
/// grab starts.
/// </summary>
public class GrabAttach_Fake : VRTK_BaseGrabAttach
{
    public float dropTime;

    protected override void Initialise()
    {
        // Not tracked and kinematic, so the grabbed object does not move with the controller.
        tracked = false;
        climbable = false;
        kinematic = true;
    }

    public override bool StartGrab(GameObject grabbingObject, GameObject givenGrabbedObject, Rigidbody givenControllerAttachPoint)
    {
        // Started before the base grab so the timer begins this frame; the delay ends no earlier
        // than the next end of frame.
        StartCoroutine(DelayedDrop(dropTime, grabbingObject));
        return base.StartGrab(grabbingObject, givenGrabbedObject, givenControllerAttachPoint);
    }

    protected IEnumerator DelayedDrop(float time, GameObject grabbingObject)
    {
        // Waits past the grab frame so the release never happens before the grab has finished,
        // even with dropTime 0.
        yield return new WaitForEndOfFrame();
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            yield return null;
        }
        // The grabbing object must have a VRTK_InteractGrab, or this throws. Only this object is
        // let go, not one the controller took after releasing it early.
        VRTK_InteractGrab grab = grabbingObject.GetComponent<VRTK_InteractGrab>();
        if (grab.GetGrabbedObject() == gameObject) grab.ForceRelease(false);
    }
}
