// Stand-in for LayerMask (UnityEngine): layer bit mask with Unity's built-in layer names.
namespace UnityEngine;

public struct LayerMask
{
    int m_Mask;

    public int value { get => m_Mask; set => m_Mask = value; }
    public static implicit operator int(LayerMask mask) => mask.m_Mask;
    public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

    public static int NameToLayer(string layerName) => layerName switch
    {
        "Default" => 0, "TransparentFX" => 1, "Ignore Raycast" => 2, "Water" => 4, "UI" => 5, _ => -1,
    };
    public static string LayerToName(int layer) => layer switch
    {
        0 => "Default", 1 => "TransparentFX", 2 => "Ignore Raycast", 4 => "Water", 5 => "UI", _ => "",
    };
    public static int GetMask(params string[] layerNames)
    {
        int mask = 0;
        foreach (var n in layerNames)
        {
            int l = NameToLayer(n);
            if (l >= 0) mask |= 1 << l;
        }
        return mask;
    }
}
