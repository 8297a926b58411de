// Stand-in for VRTK (VRTK): a controller touching the interactable object its trigger colliders (own, children, customColliderContainer) touch.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public class VRTK_InteractTouch : MonoBehaviour
    {
        // Its colliders reach this controller through the controller's Rigidbody when the container is a child of it.
        public GameObject customColliderContainer;

        [NonSerialized] protected VRTK_InteractableObject touchedObject;
        // Colliders currently in contact, kept while disabled too.
        [NonSerialized] protected List<Collider> contacts = new List<Collider>();

        public virtual GameObject GetTouchedObject() => touchedObject != null ? touchedObject.gameObject : null;

        public virtual void ForceTouch(GameObject obj)
        {
            VRTK_InteractableObject interactable = obj.GetComponentInParent<VRTK_InteractableObject>();
            if (interactable != null && interactable != touchedObject)
            {
                ForceStopTouching();
                StartTouching(interactable);
            }
        }

        public virtual void ForceStopTouching()
        {
            VRTK_InteractableObject interactable = touchedObject;
            if (interactable == null)
            {
                return;
            }
            touchedObject = null;
            interactable.StopTouching(gameObject);
        }

        protected virtual void StartTouching(VRTK_InteractableObject interactable)
        {
            touchedObject = interactable;
            interactable.StartTouching(gameObject);
        }

        // Touches the first interactable among the current contacts.
        protected virtual void TouchFromContacts()
        {
            contacts.RemoveAll(c => c == null);
            foreach (Collider contact in contacts)
            {
                VRTK_InteractableObject interactable = contact.GetComponentInParent<VRTK_InteractableObject>();
                if (interactable != null)
                {
                    StartTouching(interactable);
                    return;
                }
            }
        }

        protected virtual void OnEnable()
        {
            // Trigger messages of child colliders reach the GameObject of their Rigidbody.
            if (GetComponent<Rigidbody>() == null)
            {
                gameObject.AddComponent<Rigidbody>().isKinematic = true;
            }
            // As VRTK, the touch collider container is marked as a controller part of the player.
            if (customColliderContainer != null && customColliderContainer.GetComponent<VRTK_PlayerObject>() == null)
            {
                customColliderContainer.AddComponent<VRTK_PlayerObject>().objectType = VRTK_PlayerObject.ObjectTypes.Controller;
            }
            TouchFromContacts();
        }

        protected virtual void OnDisable() => ForceStopTouching();

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (!contacts.Contains(other))
            {
                contacts.Add(other);
            }
            if (touchedObject == null && isActiveAndEnabled)
            {
                TouchFromContacts();
            }
        }

        protected virtual void OnTriggerExit(Collider other)
        {
            contacts.Remove(other);
            if (touchedObject != null && !contacts.Exists(c => c != null && c.GetComponentInParent<VRTK_InteractableObject>() == touchedObject))
            {
                ForceStopTouching();
                if (isActiveAndEnabled)
                {
                    TouchFromContacts();
                }
            }
        }
    }
}
