/*
 * Controllers join transformingControllers through Select and leave through Unselect, and the
 * entry at index 0 is the primary one. The first controller to join saves the material colours and
 * applies selectedColor. If the primary leaves while others remain, the next in line becomes
 * primary. When the last one leaves, Unselected puts the saved colours back. OnDisable forces
 * every remaining controller to let go.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

/// <summary>
/// An object that controllers select with InteractTransform and carry; the first selecting controller is
/// the primary one and the object shows selectedColor while it is selected.
/// </summary>
public class TransformableObject : MonoBehaviour
{
    [HideInInspector]
    public VRTK_InteractableObject interactableObject;
    [NonSerialized]
    public List<GameObject> transformingControllers = new List<GameObject>();
    public Color selectedColor = new Color(1f, 1f, 0f, 0.5f);

    // The material colours from before the selection colour was applied.
    protected Dictionary<Material, Color> savedColors;

    protected virtual void Awake()
    {
        if (interactableObject == null)
        {
            interactableObject = GetComponent<VRTK_InteractableObject>();
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
        // A disabled object is let go by every controller transforming it.
        foreach (GameObject controller in new List<GameObject>(transformingControllers))
        {
            if (controller != null)
            {
                controller.GetComponent<InteractTransform>().ForceUnselect();
            }
        }
        // This leaves the list empty whatever the unselect calls did to it, so a later Select
        // starts over as primary.
        transformingControllers.Clear();
    }

    internal void Select(InteractTransform by)
    {
        if (!transformingControllers.Contains(by.gameObject))
        {
            transformingControllers.Add(by.gameObject);
            // Only the first controller to join triggers the colour change; later ones just queue
            // behind it.
            if (transformingControllers.Count == 1)
            {
                PrimaryControllerSelect(by.gameObject);
            }
        }
    }

    internal void Unselect(InteractTransform by)
    {
        // This is read before the removal shifts the list: with [A, B], A leaving gives wasPrimary
        // true, and B becomes primary.
        bool wasPrimary = transformingControllers.Count > 0 && transformingControllers[0] == by.gameObject;
        if (!transformingControllers.Remove(by.gameObject))
        {
            return;
        }
        if (transformingControllers.Count == 0)
        {
            Unselected(by);
        }
        else if (wasPrimary)
        {
            PrimaryControllerSelect(transformingControllers[0]);
        }
    }

    protected virtual void PrimaryControllerSelect(GameObject controller)
    {
        // Colours are saved only when none are held, so a primary handover reapplies selectedColor
        // without saving the selection colour over the originals.
        if (savedColors == null)
        {
            savedColors = new Dictionary<Material, Color>();
            ColorSetter.ForEachMaterial(gameObject, material => savedColors[material] = material.color);
        }
        SetSelectedColor();
    }

    public virtual void SetSelectedColor()
    {
        ColorSetter.SetColorRecursive(gameObject, selectedColor);
    }

    public virtual void Unselected(InteractTransform previousSelectingObject)
    {
        if (savedColors != null)
        {
            foreach (KeyValuePair<Material, Color> saved in savedColors)
            {
                saved.Key.color = saved.Value;
            }
            // Cleared so that the next selection saves the colours afresh.
            savedColors = null;
        }
    }
}
