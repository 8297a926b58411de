/*
 * Lets a VR controller carry a TransformableObject while a button is held. The press selects
 * whatever the controller touches, records its pose relative to the controller and tells the
 * object it is selected; release or disable unselects it. Each LateUpdate, the object is moved
 * only if this controller comes first in the object's transformingControllers list. ForceSelect
 * and ForceUnselect are public, so the same path can also run without a button press.
 */
using UnityEngine;
using VRTK;

/// <summary>
/// On a controller: while the select button is held, the TransformableObject the controller touches is
/// selected and keeps its pose relative to the controller.
/// </summary>
[RequireComponent(typeof(VRTK_ControllerEvents)), RequireComponent(typeof(VRTK_InteractTouch))]
public class InteractTransform : MonoBehaviour
{
    /// <summary>
    /// Read when subscribing in OnEnable, so set it before the component is enabled.
    /// </summary>
    public VRTK_ControllerEvents.ButtonAlias selectButton = VRTK_ControllerEvents.ButtonAlias.TriggerPress;

    public event ObjectInteractEventHandler ControllerSelectInteractableObject;

    protected VRTK_ControllerEvents controllerEvents;
    protected VRTK_InteractTouch interactTouch;
    protected TransformableObject selectedObject;
    protected Vector3 relativePosition;
    protected Quaternion relativeRotation;

    public virtual GameObject GetSelectedObject()
    {
        return selectedObject != null ? selectedObject.gameObject : null;
    }

    public virtual void ForceSelect(GameObject objectToSelect)
    {
        // GetComponentInParent lets a touched child collider select the TransformableObject above
        // it; touching the object already selected does nothing.
        TransformableObject transformable = objectToSelect.GetComponentInParent<TransformableObject>();
        if (transformable == null || transformable == selectedObject)
        {
            return;
        }
        // Drops any earlier selection first, so each controller holds at most one object.
        ForceUnselect();
        selectedObject = transformable;
        // Stored in the controller's local space, so an object 0.2 in front stays 0.2 in front as
        // the controller turns.
        relativePosition = transform.InverseTransformPoint(transformable.transform.position);
        // Rotation relative to the controller's; LateUpdate multiplies it back onto the
        // controller's current rotation.
        relativeRotation = Quaternion.Inverse(transform.rotation) * transformable.transform.rotation;
        transformable.Select(this);
        ControllerSelectInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = transformable.gameObject });
    }

    public virtual void ForceUnselect()
    {
        TransformableObject transformable = selectedObject;
        if (transformable == null)
        {
            return;
        }
        // Cleared before Unselect, so a call back into ForceUnselect from there finds nothing
        // selected and returns.
        selectedObject = null;
        transformable.Unselect(this);
    }

    protected virtual void Awake()
    {
        controllerEvents = GetComponent<VRTK_ControllerEvents>();
        interactTouch = GetComponent<VRTK_InteractTouch>();
    }

    protected virtual void OnEnable()
    {
        // true subscribes to the press event, false to the release.
        controllerEvents.SubscribeToButtonAliasEvent(selectButton, true, SelectPressed);
        controllerEvents.SubscribeToButtonAliasEvent(selectButton, false, SelectReleased);
    }

    protected virtual void OnDisable()
    {
        controllerEvents.UnsubscribeToButtonAliasEvent(selectButton, true, SelectPressed);
        controllerEvents.UnsubscribeToButtonAliasEvent(selectButton, false, SelectReleased);
        // Disabling also unselects, so the object is not left selected by a controller that no
        // longer listens.
        ForceUnselect();
    }

    protected virtual void SelectPressed(object sender, ControllerInteractionEventArgs e)
    {
        GameObject touched = interactTouch.GetTouchedObject();
        if (touched != null)
        {
            ForceSelect(touched);
        }
    }

    protected virtual void SelectReleased(object sender, ControllerInteractionEventArgs e)
    {
        ForceUnselect();
    }

    // After the controllers have moved this frame, the primary controller carries the object.
    protected virtual void LateUpdate()
    {
        // The other selecting controllers leave the object alone and keep their stored offsets.
        if (selectedObject != null && selectedObject.transformingControllers.Count > 0 && selectedObject.transformingControllers[0] == gameObject)
        {
            // Example: a relativePosition of (0,0,0.2) puts the object 0.2 along the controller's
            // forward axis, scaled by the controller's scale.
            selectedObject.transform.SetPositionAndRotation(transform.TransformPoint(relativePosition), transform.rotation * relativeRotation);
        }
    }
}
