using System;
using UnityEngine;

/// <summary>
/// Colours every material of an object's renderers, its children's (inactive ones too) included.
/// </summary>
public static class ColorSetter
{
    /// <summary>
    /// colorProperty names the shader colour to set (null: the material's main colour). keepAlpha keeps
    /// each material's current alpha, so a tint does not undo a fade (the half transparent avatar).
    /// </summary>
    public static void SetColorRecursive(GameObject gameObject, Color color, string colorProperty = null, bool keepAlpha = false)
    {
        ForEachMaterial(gameObject, material =>
        {
            Color newColor = color;
            if (keepAlpha)
            {
                newColor.a = (colorProperty == null ? material.color : material.GetColor(colorProperty)).a;
            }
            if (colorProperty == null)
            {
                material.color = newColor;
            }
            else
            {
                material.SetColor(colorProperty, newColor);
            }
        });
    }

    public static void SetAlphaRecursive(GameObject gameObject, float alpha)
    {
        ForEachMaterial(gameObject, material =>
        {
            Color color = material.color;
            color.a = alpha;
            material.color = color;
        });
    }

    /// <summary>
    /// Runs action on each renderer's own material instances (renderer.materials, as Unity).
    /// </summary>
    internal static void ForEachMaterial(GameObject gameObject, Action<Material> action)
    {
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            Material[] materials = renderer.materials;
            foreach (Material material in materials)
            {
                action(material);
            }
            renderer.materials = materials;
        }
    }
}
