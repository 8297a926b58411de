/*
 * Keeps one player-wide focus slot and moves ControllerFocusHandlers in and out of it from
 * controller input. It subscribes to both hands' button, grab and InteractTransform select events,
 * and to the scene teleporter. Releasing the focus button focuses the handler under that
 * controller: a selected object first, then a touched one, then a UI-hovered one, or else the
 * fallback. Grabs, selects, teleports, unfocus buttons and a second focus-button release drop the
 * focus when the current handler's flags allow it. Every change goes through Focus and Unfocus,
 * which keep currentFocus and the handler's focuser reference in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class PlayerFocusProvider : MonoBehaviour
{
    /// <summary>
    /// Set by the first provider to wake. Any later provider destroys its own GameObject in Awake.
    /// </summary>
    public static PlayerFocusProvider instance;
    public VRTK_ControllerEvents.ButtonAlias focusButton = VRTK_ControllerEvents.ButtonAlias.ButtonTwoPress;
    /// <summary>
    /// Starts empty. Each alias added to it before Listen runs subscribes OnUnfocusButtonPressed on
    /// its press event.
    /// </summary>
    protected List<VRTK_ControllerEvents.ButtonAlias> unfocusButtons = new List<VRTK_ControllerEvents.ButtonAlias>();
    public ControllerFocusHandler fallback;
    [SerializeField]
    protected ControllerFocusHandler currentFocus;
    /// <summary>
    /// Holds the controllers already subscribed. It prevents double subscription, tells
    /// WaitAndListen when to stop, and tells Unlisten what to undo.
    /// </summary>
    protected List<VRTK_ControllerEvents> listened = new List<VRTK_ControllerEvents>();
    public bool IsFocused { get { return currentFocus != null; } }

    /// <summary>
    /// Focusing the handler that already holds focus does nothing, and a null handler is ignored.
    /// Otherwise the current focus is released first, because Focus only fills an empty slot.
    /// </summary>
    public virtual void ForceFocus(ControllerFocusHandler focus)
    {
        if (focus != null)
        {
            if (focus != currentFocus)
            {
                if (currentFocus != null)
                {
                    Unfocus(currentFocus);
                }
                Focus(focus);
            }
        }
    }

    public virtual void ForceUnfocus(ControllerFocusHandler focus = null)
    {
        // A null argument drops whatever is focused. A handler that is not the current one is
        // ignored, so a disabled handler cannot clear another's focus.
        if (focus == null || focus == currentFocus)
        {
            Unfocus(currentFocus);
        }
    }

    protected virtual void Focus(ControllerFocusHandler focus)
    {
        // Callers must clear the slot first. For example, Focus(B) while A is held changes
        // nothing, which is why ForceFocus calls Unfocus(A) before Focus(B).
        if (currentFocus == null && focus != null)
        {
            currentFocus = focus;
            focus.Focused(this);
        }
    }

    protected virtual void Unfocus(ControllerFocusHandler focus)
    {
        if (currentFocus != null && focus == currentFocus)
        {
            // Unfocused runs while currentFocus still points at the handler, and the handler
            // checks that this provider is the one that focused it.
            currentFocus.Unfocused(this);
            currentFocus = null;
        }
    }

    protected virtual void Awake()
    {
        // A second provider in the scene removes its whole GameObject, so only one set of
        // controller subscriptions exists.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    protected virtual void OnEnable()
    {
        // Controllers may not exist yet when this is enabled, so subscribing is retried from a
        // coroutine.
        StartCoroutine(WaitAndListen());
    }

    protected virtual void OnDisable()
    {
        Unlisten();
    }

    protected virtual IEnumerator WaitAndListen()
    {
        // Retries at each end of frame until at least one controller is subscribed, then stops.
        while (listened.Count == 0)
        {
            yield return new WaitForEndOfFrame();
            Listen();
        }
    }

    protected virtual void Listen()
    {
        foreach (var hand in new GameObject[]{VRTK_DeviceFinder.GetControllerLeftHand(false), VRTK_DeviceFinder.GetControllerRightHand(false)})
        {
            if (hand != null)
            {
                var controllerEvents = hand.GetComponentInChildren<VRTK_ControllerEvents>();
                if (controllerEvents != null)
                {
                    if (listened.Contains(controllerEvents))
                    {
                        return;
                    }
                    // The false argument picks the alias's release event, and true picks the press
                    // event for the unfocus buttons.
                    controllerEvents.SubscribeToButtonAliasEvent(focusButton, false, OnFocusButtonReleased);
                    foreach (var button in unfocusButtons)
                    {
                        controllerEvents.SubscribeToButtonAliasEvent(button, true, OnUnfocusButtonPressed);
                    }

                    var grab = controllerEvents.GetComponentInChildren<VRTK_InteractGrab>();
                    if (grab != null)
                    {
                        grab.ControllerGrabInteractableObject += Grab_ControllerGrabInteractableObject;
                    }

                    var trans = controllerEvents.GetComponentInChildren<InteractTransform>();
                    if (trans != null)
                    {
                        trans.ControllerSelectInteractableObject += Transform_ControllerSelectInteractableObject;
                    }

                    // The controller is recorded only after all its subscriptions are made, so
                    // Unlisten can undo the same set.
                    listened.Add(controllerEvents);
                }
            }
        }

        // The teleporter is not tracked in listened, so the handler is removed before it is added,
        // keeping one Teleported subscription however often Listen reaches here.
        var teleporter = GameObject.FindObjectOfType<VRTK_BasicTeleport>();
        if (teleporter != null)
        {
            teleporter.Teleported -= Teleporter_Teleported;
            teleporter.Teleported += Teleporter_Teleported;
        }
    }

    protected virtual void Unlisten()
    {
        // A copy is iterated because listened is changed inside the loop.
        List<VRTK_ControllerEvents> listenedCopy = new List<VRTK_ControllerEvents>(listened);
        for (int i = 0; i < listenedCopy.Count; i++)
        {
            var controllerEvents = listenedCopy[i];
            // Destroyed controllers compare equal to null in Unity and are skipped.
            if (controllerEvents != null)
            {
                controllerEvents.UnsubscribeToButtonAliasEvent(focusButton, false, OnFocusButtonReleased);
                foreach (var button in unfocusButtons)
                {
                    controllerEvents.UnsubscribeToButtonAliasEvent(button, true, OnUnfocusButtonPressed);
                }

                var grab = controllerEvents.GetComponentInChildren<VRTK_InteractGrab>();
                if (grab != null)
                {
                    grab.ControllerGrabInteractableObject -= Grab_ControllerGrabInteractableObject;
                }

                var trans = controllerEvents.GetComponentInChildren<InteractTransform>();
                if (trans != null)
                {
                    trans.ControllerSelectInteractableObject -= Transform_ControllerSelectInteractableObject;
                }

                listened.Remove(controllerEvents);
            }
        }

        var teleporter = GameObject.FindObjectOfType<VRTK_BasicTeleport>();
        if (teleporter != null)
        {
            // Removes the handler that Listen added, so a disabled provider no longer reacts to
            // teleports.
            teleporter.Teleported -= Teleporter_Teleported;
        }
    }

    /// <summary>
    /// The focus button acts as a toggle. The first release focuses something, and the next one
    /// unfocuses it only if that handler's unfocusOnSecondFocusButtonPress is set.
    /// </summary>
    protected virtual void OnFocusButtonReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (!IsFocused)
        {
            var current = GetCurrentFocus(sender, e);
            if (current != null)
            {
                Focus(current);
            }
            else if (fallback != null)
            {
                // The fallback is used only when the controller points at no eligible handler.
                Focus(fallback);
            }
        }
        else if (currentFocus.unfocusOnSecondFocusButtonPress)
        {
            Unfocus(currentFocus);
        }
    }

    protected virtual void OnUnfocusButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        // ValidUnfocus can veto this, so pressing an unfocus button while pointing at the focused
        // UI keeps it focused.
        if (IsFocused && ValidUnfocus(sender, e))
        {
            Unfocus(currentFocus);
        }
    }

    /// <summary>
    /// Any teleport from the scene's teleporter counts, whichever controller started it.
    /// </summary>
    protected virtual void Teleporter_Teleported(object sender, DestinationMarkerEventArgs e)
    {
        if (IsFocused && currentFocus.unfocusOnTeleport)
        {
            Unfocus(currentFocus);
        }
    }

    void Grab_ControllerGrabInteractableObject(object sender, ObjectInteractEventArgs e)
    {
        // Grabbing any interactable with either subscribed controller drops a focus that allows
        // it.
        if (IsFocused && currentFocus.unfocusOnGrab)
        {
            Unfocus(currentFocus);
        }
    }

    void Transform_ControllerSelectInteractableObject(object sender, ObjectInteractEventArgs e)
    {
        if (IsFocused && currentFocus.unfocusOnTransform)
        {
            Unfocus(currentFocus);
        }
    }

    /// <summary>
    /// Priority order is selected object, then touched object, then UI hover, and the first
    /// eligible handler wins. A sender that is not a VRTK_ControllerEvents gives null, which leads
    /// to the fallback.
    /// </summary>
    protected virtual ControllerFocusHandler GetCurrentFocus(object sender, ControllerInteractionEventArgs e)
    {
        if (sender is VRTK_ControllerEvents)
        {
            GameObject controller = (sender as VRTK_ControllerEvents).gameObject;
            ControllerFocusHandler focus = null;

            focus = GetTransformingObject(controller);
            if (focus != null)
            {
                return focus;
            }

            focus = GetTouchingObject(controller);
            if (focus != null)
            {
                return focus;
            }

            focus = GetHoveringObject(controller);
            if (focus != null)
            {
                return focus;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false only when this controller's UI pointer hovers the currently focused handler.
    /// </summary>
    protected virtual bool ValidUnfocus(object sender, ControllerInteractionEventArgs e)
    {
        if (sender is VRTK_ControllerEvents)
        {
            GameObject controller = (sender as VRTK_ControllerEvents).gameObject;
            ControllerFocusHandler focus = GetHoveringObject(controller);
            if (focus != null && focus == currentFocus)
            {
                return false;
            }
        }
        return true;
    }

    protected virtual ControllerFocusHandler GetTransformingObject(GameObject controller)
    {
        // The InteractTransform is read from the controller object itself. In Listen, by contrast,
        // children are searched.
        var inter = controller.GetComponent<InteractTransform>();
        if (inter != null)
        {
            var selected = inter.GetSelectedObject();
            if (selected != null)
            {
                var focus = GetObjectFocusHandler(selected);
                if (focus != null && focus.focusIfTransforming)
                {
                    return focus;
                }
            }
        }
        return null;
    }

    protected virtual ControllerFocusHandler GetTouchingObject(GameObject controller)
    {
        var inter = controller.GetComponent<VRTK_InteractTouch>();
        if (inter != null)
        {
            var touched = inter.GetTouchedObject();
            if (touched != null)
            {
                var focus = GetObjectFocusHandler(touched);
                if (focus != null && focus.focusIfTouching)
                {
                    return focus;
                }
            }
        }
        return null;
    }

    protected virtual ControllerFocusHandler GetHoveringObject(GameObject controller)
    {
        var point = controller.GetComponent<VRTK_UIPointer>();
        if (point != null && point.pointerEventData != null)
        {
            // The hovered list is scanned in order, and the first entry with an eligible handler
            // is returned.
            foreach (var hovered in point.pointerEventData.hovered)
            {
                if (hovered != null)
                {
                    var focus = GetObjectFocusHandler(hovered);
                    if (focus != null && focus.focusIfUIHovering)
                    {
                        return focus;
                    }
                }
            }
        }
        return null;
    }

    protected virtual ControllerFocusHandler GetObjectFocusHandler(GameObject gameObject)
    {
        if (gameObject != null)
        {
            // GetComponentInParent checks the object and its ancestors, so a child collider or UI
            // element resolves to the handler above it.
            var handler = gameObject.GetComponentInParent<ControllerFocusHandler>();
            if (handler != null)
            {
                return handler;
            }
        }

        return null;
    }
}
