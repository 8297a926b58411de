/*
 * snappedObjects works as a stack. ForceSnap pushes an object and snaps it, the parameterless
 * ForceUnsnap pops the newest, and a release goes through the per-object ForceUnsnap, so the list
 * and the snapped state change together.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;

/// <summary>
/// A snap drop zone that holds several objects at once; the last one snapped is its current object.
/// </summary>
public class SuperDropZone : VRTK_SnapDropZone
{
    protected List<VRTK_InteractableObject> snappedObjects = new List<VRTK_InteractableObject>();

    public override void ForceSnap(GameObject objectToSnap)
    {
        VRTK_InteractableObject interactable = objectToSnap.GetComponentInParent<VRTK_InteractableObject>();
        // An object that is already held is ignored, so snapping it a second time does nothing.
        if (interactable == null || snappedObjects.Contains(interactable))
        {
            return;
        }
        snappedObjects.Add(interactable);
        Snap(interactable);
    }

    public virtual void ForceUnsnap(VRTK_InteractableObject interactable)
    {
        // Unsnap runs only for objects that this zone holds.
        if (snappedObjects.Remove(interactable))
        {
            Unsnap(interactable);
        }
    }

    public override void ForceUnsnap()
    {
        // Destroyed objects compare equal to null in Unity, so they are pruned before the newest
        // is chosen.
        snappedObjects.RemoveAll(o => o == null);
        if (snappedObjects.Count > 0)
        {
            ForceUnsnap(snappedObjects[snappedObjects.Count - 1]);
        }
    }

    public override GameObject GetCurrentSnappedObject()
    {
        snappedObjects.RemoveAll(o => o == null);
        return snappedObjects.Count > 0 ? snappedObjects[snappedObjects.Count - 1].gameObject : null;
    }

    protected override void ReleaseSnappedObject(VRTK_InteractableObject interactable)
    {
        ForceUnsnap(interactable);
    }
}
