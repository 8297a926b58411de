// Stand-in for VRTK (VRTK): an object controllers touch, grab and snap into drop zones; saves its state on grab/snap and restores it after.
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK.GrabAttachMechanics;

namespace VRTK
{
    public struct InteractableObjectEventArgs
    {
        public GameObject interactingObject;
    }

    public delegate void InteractableObjectEventHandler(object sender, InteractableObjectEventArgs e);

    public class VRTK_InteractableObject : MonoBehaviour
    {
        public bool isGrabbable = true;

        public event InteractableObjectEventHandler InteractableObjectTouched, InteractableObjectUntouched, InteractableObjectGrabbed,
            InteractableObjectUngrabbed, InteractableObjectSnappedToDropZone, InteractableObjectUnsnappedFromDropZone;

        [NonSerialized] protected List<GameObject> touchingObjects = new List<GameObject>();
        /// <summary>
        /// Only one grabbing controller is kept; VRTK keeps a list of them and supports a secondary
        /// grab.
        /// </summary>
        [NonSerialized] protected GameObject grabbingObject;
        [NonSerialized] protected VRTK_SnapDropZone storedSnapDropZone;
        [NonSerialized] protected VRTK_BaseGrabAttach grabAttach;
        [NonSerialized] protected Transform previousParent;
        [NonSerialized] protected bool previousKinematic, previousIsGrabbable;
        // The default tracked attach: the followed attach point and this object's pose relative to it.
        [NonSerialized] protected Transform followTarget;
        [NonSerialized] protected Vector3 followPosition;
        [NonSerialized] protected Quaternion followRotation;

        // The Rigidbody's flag; false (and not settable) without one.
        public bool isKinematic
        {
            get => TryGetComponent(out Rigidbody body) && body.isKinematic;
            set { if (TryGetComponent(out Rigidbody body)) body.isKinematic = value; }
        }

        public virtual bool IsTouched() => touchingObjects.Count > 0;
        public virtual bool IsGrabbed() => grabbingObject != null;
        public virtual bool IsInSnapDropZone() => storedSnapDropZone != null;
        public virtual GameObject GetGrabbingObject() => grabbingObject;
        public virtual VRTK_SnapDropZone GetStoredSnapDropZone() => storedSnapDropZone;

        // The state put back on release or unsnap.
        public virtual void GetPreviousState(out Transform previousParent, out bool previousKinematic, out bool previousGrabbable)
        {
            previousParent = this.previousParent;
            previousKinematic = this.previousKinematic;
            previousGrabbable = previousIsGrabbable;
        }

        public virtual void OverridePreviousState(Transform givenParent, bool givenKinematic, bool givenGrabbable)
        {
            previousParent = givenParent;
            previousKinematic = givenKinematic;
            previousIsGrabbable = givenGrabbable;
        }

        protected virtual void SaveCurrentState() => OverridePreviousState(transform.parent, isKinematic, isGrabbable);

        protected virtual void LoadPreviousState()
        {
            if (transform.parent != previousParent)
            {
                transform.SetParent(previousParent);
            }
            isKinematic = previousKinematic;
            isGrabbable = previousIsGrabbable;
        }

        protected virtual void Raise(InteractableObjectEventHandler handler, GameObject interactingObject)
            => handler?.Invoke(this, new InteractableObjectEventArgs { interactingObject = interactingObject });

        internal void StartTouching(GameObject touchingObject)
        {
            if (!touchingObjects.Contains(touchingObject))
            {
                touchingObjects.Add(touchingObject);
                Raise(InteractableObjectTouched, touchingObject);
            }
        }

        internal void StopTouching(GameObject touchingObject)
        {
            if (touchingObjects.Remove(touchingObject))
            {
                Raise(InteractableObjectUntouched, touchingObject);
            }
        }

        // A VRTK_BaseGrabAttach on this object handles the grab; without one it is tracked and kinematic.
        internal void Grabbed(VRTK_InteractGrab grab)
        {
            if (storedSnapDropZone != null)
            {
                storedSnapDropZone.ReleaseSnappedObject(this);
            }
            SaveCurrentState();
            grabbingObject = grab.gameObject;
            Rigidbody attachPoint = grab.controllerAttachPoint;
            grabAttach = GetComponent<VRTK_BaseGrabAttach>();
            if (grabAttach == null || grabAttach.kinematic)
            {
                isKinematic = true;
            }
            if (grabAttach == null || grabAttach.tracked)
            {
                followTarget = attachPoint != null ? attachPoint.transform : grab.transform;
                followPosition = followTarget.InverseTransformPoint(transform.position);
                followRotation = Quaternion.Inverse(followTarget.rotation) * transform.rotation;
            }
            if (grabAttach != null)
            {
                grabAttach.StartGrab(grabbingObject, gameObject, attachPoint);
            }
            Raise(InteractableObjectGrabbed, grabbingObject);
        }

        internal void Ungrabbed(VRTK_InteractGrab grab, bool applyGrabbingObjectVelocity)
        {
            grabbingObject = null;
            followTarget = null;
            if (grabAttach != null)
            {
                grabAttach.StopGrab(applyGrabbingObjectVelocity);
                grabAttach = null;
            }
            LoadPreviousState();
            Raise(InteractableObjectUngrabbed, grab.gameObject);
        }

        // Snapped into a zone (which already counts it as held): released from any hand or other zone,
        // then moved to and parented under the zone, kinematic.
        internal void Snapped(VRTK_SnapDropZone zone)
        {
            if (IsGrabbed())
            {
                grabbingObject.GetComponent<VRTK_InteractGrab>().ForceRelease();
            }
            if (storedSnapDropZone != null)
            {
                storedSnapDropZone.ReleaseSnappedObject(this);
            }
            SaveCurrentState();
            storedSnapDropZone = zone;
            // The pose is set at once; VRTK's drop zone can instead move the object over its snap
            // duration.
            transform.SetPositionAndRotation(zone.transform.position, zone.transform.rotation);
            transform.SetParent(zone.transform);
            isKinematic = true;
            Raise(InteractableObjectSnappedToDropZone, zone.gameObject);
        }

        internal void Unsnapped()
        {
            VRTK_SnapDropZone zone = storedSnapDropZone;
            if (zone != null)
            {
                storedSnapDropZone = null;
                LoadPreviousState();
                Raise(InteractableObjectUnsnappedFromDropZone, zone.gameObject);
            }
        }

        protected virtual void LateUpdate()
        {
            if (followTarget != null)
            {
                transform.SetPositionAndRotation(followTarget.TransformPoint(followPosition), followTarget.rotation * followRotation);
            }
        }
    }
}
