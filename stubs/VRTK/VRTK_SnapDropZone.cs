// Stand-in for VRTK (VRTK): a zone that holds one interactable object snapped to its transform.
using System;
using UnityEngine;

namespace VRTK
{
    public class VRTK_SnapDropZone : MonoBehaviour
    {
        [NonSerialized] protected VRTK_InteractableObject currentSnappedObject;

        public virtual void ForceSnap(GameObject objectToSnap)
        {
            VRTK_InteractableObject interactable = objectToSnap.GetComponentInParent<VRTK_InteractableObject>();
            if (interactable == null || interactable == currentSnappedObject)
            {
                return;
            }
            ForceUnsnap();
            currentSnappedObject = interactable;
            Snap(interactable);
        }

        public virtual void ForceUnsnap()
        {
            VRTK_InteractableObject interactable = currentSnappedObject;
            if (interactable != null)
            {
                currentSnappedObject = null;
                Unsnap(interactable);
            }
        }

        public virtual GameObject GetCurrentSnappedObject() => currentSnappedObject != null ? currentSnappedObject.gameObject : null;

        // Snaps an object the zone already counts as held (counted first, so snap event handlers see it).
        protected void Snap(VRTK_InteractableObject interactable) => interactable.Snapped(this);

        // Releases an object the zone no longer counts as held, back to its state from before the snap.
        protected void Unsnap(VRTK_InteractableObject interactable) => interactable.Unsnapped();

        // Called when a held object is grabbed out of the zone or snapped into another one.
        protected internal virtual void ReleaseSnappedObject(VRTK_InteractableObject interactable)
        {
            if (interactable == currentSnappedObject)
            {
                ForceUnsnap();
            }
        }
    }
}
