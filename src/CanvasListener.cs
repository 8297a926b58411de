/*
 * Wires one listener to each child Button on enable and unwires them all on disable, sending every
 * click to the overridable ButtonClicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Calls ButtonClicked for each click of a Button below this object (inactive ones included), while
/// enabled.
/// </summary>
public class CanvasListener : MonoBehaviour
{
    /// <summary>
    /// Keeps each added delegate, since RemoveListener needs the same instance to take it off.
    /// </summary>
    private readonly Dictionary<Button, UnityAction> listeners = new Dictionary<Button, UnityAction>();

    protected virtual void OnEnable()
    {
        foreach (Button button in GetComponentsInChildren<Button>(true))
        {
            // Buttons already wired are skipped; buttons added below the object later are picked
            // up only on the next enable.
            if (!listeners.ContainsKey(button))
            {
                // Each lambda captures its own button, since foreach gives a fresh variable on
                // every pass.
                UnityAction action = () => ButtonClicked(button);
                listeners[button] = action;
                button.onClick.AddListener(action);
            }
        }
    }

    protected virtual void OnDisable()
    {
        foreach (var listener in listeners)
        {
            // A destroyed button compares equal to null under Unity's overload and is skipped.
            if (listener.Key != null)
            {
                listener.Key.onClick.RemoveListener(listener.Value);
            }
        }
        listeners.Clear();
    }

    public virtual void ButtonClicked(Button button)
    {
    }
}
