// Stand-in for ProceduralImage (UnityEngine.UI.ProceduralImage): an Image with a border width.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        [SerializeField] float borderWidth;

        public float BorderWidth { get => borderWidth; set => borderWidth = value; }
    }
}
