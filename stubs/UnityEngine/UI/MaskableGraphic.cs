// Stand-in for MaskableGraphic (UnityEngine.UI): a Graphic that masks may clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
