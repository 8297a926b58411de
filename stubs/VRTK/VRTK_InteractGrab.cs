// Stand-in for VRTK (VRTK): a controller grabbing the object it touches while its grab button is held.
using System;
using UnityEngine;

namespace VRTK
{
    [RequireComponent(typeof(VRTK_InteractTouch)), RequireComponent(typeof(VRTK_ControllerEvents))]
    public class VRTK_InteractGrab : MonoBehaviour
    {
        public VRTK_ControllerEvents.ButtonAlias grabButton = VRTK_ControllerEvents.ButtonAlias.GripPress;
        // The body a grabbed object is held at; null means the controller itself.
        public Rigidbody controllerAttachPoint;

        public event ObjectInteractEventHandler ControllerStartGrabInteractableObject, ControllerGrabInteractableObject,
            ControllerStartUngrabInteractableObject;

        [NonSerialized] protected VRTK_InteractableObject grabbedObject;
        [NonSerialized] protected VRTK_ControllerEvents controllerEvents;
        [NonSerialized] protected VRTK_InteractTouch interactTouch;

        public virtual GameObject GetGrabbedObject() => grabbedObject != null ? grabbedObject.gameObject : null;

        public virtual void ForceControllerAttachPoint(Rigidbody forcedAttachPoint) => controllerAttachPoint = forcedAttachPoint;

        public virtual void AttemptGrab()
        {
            GameObject touched = interactTouch.GetTouchedObject();
            if (touched == null || grabbedObject != null)
            {
                return;
            }
            VRTK_InteractableObject interactable = touched.GetComponent<VRTK_InteractableObject>();
            if (!interactable.isGrabbable)
            {
                return;
            }
            if (interactable.IsGrabbed())
            {
                // Taken over from the controller holding it.
                interactable.GetGrabbingObject().GetComponent<VRTK_InteractGrab>().ForceRelease();
            }
            ObjectInteractEventArgs e = new ObjectInteractEventArgs { target = touched };
            ControllerStartGrabInteractableObject?.Invoke(this, e);
            grabbedObject = interactable;
            interactable.Grabbed(this);
            ControllerGrabInteractableObject?.Invoke(this, e);
        }

        public virtual void ForceRelease(bool applyGrabbingObjectVelocity = false)
        {
            VRTK_InteractableObject interactable = grabbedObject;
            if (interactable == null)
            {
                return;
            }
            ObjectInteractEventArgs e = new ObjectInteractEventArgs { target = interactable.gameObject };
            ControllerStartUngrabInteractableObject?.Invoke(this, e);
            grabbedObject = null;
            // Unlike VRTK, no ControllerUngrabInteractableObject event is raised after the ungrab.
            interactable.Ungrabbed(this, applyGrabbingObjectVelocity);
        }

        protected virtual void Awake()
        {
            controllerEvents = GetComponent<VRTK_ControllerEvents>();
            interactTouch = GetComponent<VRTK_InteractTouch>();
        }

        protected virtual void OnEnable()
        {
            controllerEvents.SubscribeToButtonAliasEvent(grabButton, true, DoGrabButtonPressed);
            controllerEvents.SubscribeToButtonAliasEvent(grabButton, false, DoGrabButtonReleased);
        }

        protected virtual void OnDisable()
        {
            controllerEvents.UnsubscribeToButtonAliasEvent(grabButton, true, DoGrabButtonPressed);
            controllerEvents.UnsubscribeToButtonAliasEvent(grabButton, false, DoGrabButtonReleased);
            ForceRelease();
        }

        protected virtual void DoGrabButtonPressed(object sender, ControllerInteractionEventArgs e) => AttemptGrab();

        protected virtual void DoGrabButtonReleased(object sender, ControllerInteractionEventArgs e) => ForceRelease();
    }
}
