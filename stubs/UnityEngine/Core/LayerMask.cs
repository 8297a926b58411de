// Stand-in for LayerMask (UnityEngine): layer bit mask with Unity's built-in layer names.
namespace UnityEngine;

public struct LayerMask
{
    int m_Mask;

    public static implicit operator int(LayerMask mask) => mask.m_Mask;
    public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

    public static int NameToLayer(string layerName) => layerName switch
    {
        "Default" => 0, "TransparentFX" => 1, "Ignore Raycast" => 2, "Water" => 4, "UI" => 5, _ => -1,
    };
}
