/*
 * A grabbable marker that detects parts (CollisionDetection2) through trigger colliders on its
 * detector object and that object's children, and sticks to them when released. While the marker
 * is held, overlapping parts are listed in collidingObjects. On release they move to
 * attachedObjects, and the first one becomes the object customFollow is pointed at. On grab, the
 * attached parts move back to collidingObjects. The marker's colour shows its state, and it also
 * drives the parts' highlights. Awake fills in any missing references from the same GameObject
 * before OnEnable hooks up the trigger and interaction events.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;


public class CollisionDetector : MonoBehaviour
{
    
    
    [SerializeField]
    private float radius=0.1f;
    public GameObject collisionDetectorObject;
    /// <summary>
    /// Parts overlapping while not attached; a part is never added here while it is in
    /// attachedObjects.
    /// </summary>
    public List<CollisionDetection2> collidingObjects = new List<CollisionDetection2>();
    /// <summary>
    /// Parts the marker stuck to on release; attachedTo is the one of them being followed.
    /// </summary>
    public List<CollisionDetection2> attachedObjects = new List<CollisionDetection2>();
    public CollisionDetection2 attachedTo;
    public Color defaultColor = Color.white;
    public Color touchColor = Color.yellow;
    public Color collidingColor = Color.red;
    public CustomFollow customFollow;

    private VRTK_InteractableObject interactable;
    private List<Collider> listening = new List<Collider>();

    /// <summary>
    /// The radius is half the detector object's x scale, so setting 0.1 gives a uniform scale of
    /// 0.2. The getter reads the scale, not the radius field.
    /// </summary>
    public float Radius
    {
        get { return collisionDetectorObject.transform.localScale.x / 2; }
        set
        {
            radius = value;
            collisionDetectorObject.transform.localScale = Vector3.one * radius * 2;
        }
    }

    /// <summary>
    /// Only the first part added becomes the followed one; later parts are only recorded. For
    /// example, releasing over A and then B follows A and lists both.
    /// </summary>
    public virtual void AddAttachedObject(CollisionDetection2 attachedObject)
    {
        if (attachedObject != null && !attachedObjects.Contains(attachedObject))
        {
            if (attachedObjects.Count == 0)
            {
                AttachToObject(attachedObject);
            }
            attachedObjects.Add(attachedObject);
        }
    }
    public virtual void AttachToObject(CollisionDetection2 attachTo)
    {
        // The marker's current position in the part's local space becomes the focus point,
        // together with the part to follow.
        Vector3 localPosition = attachTo.transform.InverseTransformPoint(transform.position);

        customFollow.focusPoint = localPosition;
        customFollow.gameObjectToFollow = attachTo.gameObject;
        attachedTo = attachTo;
    }
    /// <summary>
    /// Follow is cleared only when the followed part is removed; no other attached part takes its
    /// place.
    /// </summary>
    public virtual void RemoveAttachedObject(CollisionDetection2 attachedObject)
    {
        if (attachedObject != null && attachedObjects.Contains(attachedObject))
        {
            if (attachedTo == attachedObject)
            {
                DetachFromObject();
            }
            attachedObjects.Remove(attachedObject);
        }      
    }

    public virtual void DetachFromObject()
    {        
        customFollow.gameObjectToFollow = null;
        attachedTo = null;
    }

    /// <summary>
    /// Entering the followed part is ignored. Any other part is listed as colliding unless already
    /// attached, but it is told about the marker either way, and the highlight is refreshed.
    /// </summary>
    public virtual void ProcessEnterCollision(GameObject collidingObject)
    {
        CollisionDetection2 collider = GetCollisionDetectionScript(collidingObject);

        if(collider != null)
        {
            if(collider == attachedTo)
            {
                return;
            }

            if (!collidingObjects.Contains(collider) && !attachedObjects.Contains(collider))
            {
                collidingObjects.Add(collider);
            }

            collider.ProcessEnterCollision(gameObject);

            UpdateHighlight();
        }
    }
    public virtual void ProcessExitCollision(GameObject collidingObject)
    {
        CollisionDetection2 collider = GetCollisionDetectionScript(collidingObject);

        if (collider != null)
        {
            // While the marker is released, leaving the followed part is ignored, so the marker
            // stays attached to it. Otherwise the part leaves both lists and is told.
            if (collider == attachedTo && !IsGrabbed())
            {
                return;
            }
                
            collidingObjects.Remove(collider);

            RemoveAttachedObject(collider);

            collider.ProcessExitCollision(gameObject);

            UpdateHighlight();
        }
    }
    public virtual bool IsGrabbed()
    {
        return interactable.IsGrabbed();
    }
    public virtual bool IsColliding()
    {
        return collidingObjects != null && collidingObjects.Count > 0;
    }
    public virtual bool IsCollidingWith(CollisionDetection2 collidingObject)
    {
        // A held marker never counts as colliding, so parts only light up from released markers.
        return !IsGrabbed() && collidingObjects.Contains(collidingObject);
    }
    protected virtual void Awake()
    {
        if(collisionDetectorObject == null)
        {
            collisionDetectorObject = gameObject;
        }

        if(interactable == null)
        {
            interactable = GetComponent<VRTK_InteractableObject>();
        }

        if(customFollow == null)
        {
            customFollow = GetComponent<CustomFollow>();
        }
    }
    protected virtual void OnEnable()
    {
        // Each collider under the detector object becomes a trigger, with a CollisionTracker whose
        // events feed this marker's trigger handlers. The listening list makes this happen once
        // per collider across re-enables, so handlers are not added twice.
        foreach (var collider in collisionDetectorObject.GetComponentsInChildren<Collider>())
        {
            if (!listening.Contains(collider))
            {
                collider.isTrigger = true;
                var colTracker = SharedMethods.GetOrAddComponent<CollisionTracker>(collider.gameObject);
                colTracker.TriggerEnter += (s, e) => OnTriggerEnter(e.collider);
                colTracker.TriggerExit += (s, e) => OnTriggerExit(e.collider);

                listening.Add(collider);
            }
        }
        // Interaction events are subscribed on each enable and removed in OnDisable, so the
        // subscriptions stay balanced.
        Listen(true);
    }
    protected virtual void OnDisable()
    {
        Listen(false);

        StopCollidingWithAll();
    }

    protected virtual void StopCollidingWithAll()
    {
        // Iterates over a copy, because ProcessExitCollision removes entries from collidingObjects
        // while the loop runs.
        foreach (CollisionDetection2 collider in new List<CollisionDetection2>(collidingObjects))
        {
            if (collider != null)
            {
                ProcessExitCollision(collider.gameObject);
            }
        }
    }
    protected virtual void Listen(bool listen)
    {
        if (listen)
        {
            interactable.InteractableObjectGrabbed += Grabbed;
            interactable.InteractableObjectUngrabbed += Ungrabbed;
            interactable.InteractableObjectTouched += Touched;
            interactable.InteractableObjectUntouched += Untouched;
        }
        else
        {
            interactable.InteractableObjectGrabbed -= Grabbed;
            interactable.InteractableObjectUngrabbed -= Ungrabbed;
            interactable.InteractableObjectTouched -= Touched;
            interactable.InteractableObjectUntouched -= Untouched;
        }
    }

    protected virtual void Touched(object sender, VRTK.InteractableObjectEventArgs e)
    {
        HighlightTouch();
    }

    protected virtual void Untouched(object sender, VRTK.InteractableObjectEventArgs e)
    {
        UpdateHighlight();
    }

    protected virtual void Grabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        // Each attached part moves back into collidingObjects, and RemoveAttachedObject clears
        // follow for the followed one. For example, with A followed and B attached, both become
        // colliding, follow is cleared and attachedObjects ends up empty.
        if (attachedObjects.Count > 0)
        {
            var objs = new List<CollisionDetection2>(attachedObjects);
            collidingObjects.AddRange(objs);

            foreach (var attached in objs)
            {
                RemoveAttachedObject(attached);
            }

            attachedObjects.Clear();
        }

        UpdateHighlight();
    }

    protected virtual void Ungrabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        // Every overlapping part becomes attached, with the first one listed being followed.
        // Clearing collidingObjects then sends the marker to its touch or default colour.
        if (IsColliding())
        {
            foreach (var collider in collidingObjects)
            {
                AddAttachedObject(collider);
            }

            collidingObjects.Clear();
        }

        UpdateHighlight();
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        ProcessEnterCollision(other.gameObject);
    }
    protected virtual void OnTriggerStay(Collider other)
    {
        return;
    }
    protected virtual void OnTriggerExit(Collider other)
    {
        ProcessExitCollision(other.gameObject);
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        return;
    }

    protected virtual void OnCollisionStay(Collision collision)
    {
        return;
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        return;
    }
    protected virtual CollisionDetection2 GetCollisionDetectionScript(GameObject gameObject)
    {
        return gameObject.GetComponentInParent<CollisionDetection2>();
    }
    protected virtual void UpdateHighlight()
    {
        if (IsColliding())
        {
            // Released and colliding, the marker and its parts take the collision colours. Held,
            // the marker falls back to the touch or default colour, and parts that no released marker
            // touches are cleared.
            if (!IsGrabbed())
            {
                HighlightColliding();
                foreach (CollisionDetection2 collider in collidingObjects)
                {
                    collider.SetPrimaryHighlight();
                }
            } else
            {
                UnhighlightColliding();
                foreach (CollisionDetection2 collider in collidingObjects)
                {
                    if (!collider.IsColliding())
                    {
                        collider.Unhighlight();
                    }                              
                }
            }
            
        }
        else
        {
            // With no overlaps, only the marker's own colour is reset; part highlights are not
            // changed here.
            UnhighlightColliding();
        }
    }
    public virtual void HighlightColliding()
    {
        ColorSetter.SetColorRecursive(collisionDetectorObject, collidingColor);
    }
    public virtual void UnhighlightColliding()
    {        
        // The touch colour takes precedence over the default colour while the interactable reports
        // being touched.
        if (interactable.IsTouched())
        {
            HighlightTouch();
        } else
        {
            ColorSetter.SetColorRecursive(collisionDetectorObject, defaultColor);
        }
        
    }
    public virtual void HighlightTouch()
    {
        ColorSetter.SetColorRecursive(collisionDetectorObject, touchColor);
    }
}
