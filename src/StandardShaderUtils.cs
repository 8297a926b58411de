/*
 * Both methods hand ColorSetter.ForEachMaterial a lambda that sets the same properties, tag,
 * keywords and render queue, so a material can be switched back and forth; neither keeps any
 * state.
 */
using UnityEngine;

/// <summary>
/// Switches the Standard shader's rendering mode on an object's materials (children included), as
/// the shader's inspector does for Opaque (0) and Transparent (3).
/// </summary>
public static class StandardShaderUtils
{
    // UnityEngine.Rendering.BlendMode values.
    const int One = 1, Zero = 0, OneMinusSrcAlpha = 10;

    public static void OpaqueToTransparent(GameObject gameObject)
    {
        ColorSetter.ForEachMaterial(gameObject, material =>
        {
            material.SetFloat("_Mode", 3);
            material.SetOverrideTag("RenderType", "Transparent");
            // Premultiplied-alpha blending: the source is taken at One and the destination at one
            // minus source alpha, matching the _ALPHAPREMULTIPLY_ON keyword enabled below.
            material.SetInt("_SrcBlend", One);
            material.SetInt("_DstBlend", OneMinusSrcAlpha);
            material.SetInt("_ZWrite", 0);
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHABLEND_ON");
            material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            // 3000 is Unity's Transparent queue, which is drawn after opaque geometry.
            material.renderQueue = 3000;
        });
    }

    public static void TransparentToOpaque(GameObject gameObject)
    {
        ColorSetter.ForEachMaterial(gameObject, material =>
        {
            material.SetFloat("_Mode", 0);
            material.SetOverrideTag("RenderType", "");
            material.SetInt("_SrcBlend", One);
            material.SetInt("_DstBlend", Zero);
            material.SetInt("_ZWrite", 1);
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            // The value -1 makes the material use its shader's own queue again.
            material.renderQueue = -1;
        });
    }
}
