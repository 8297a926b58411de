// Stand-in for Image (UnityEngine.UI): image graphic.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
    }
}
