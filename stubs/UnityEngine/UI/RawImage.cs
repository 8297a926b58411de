// Stand-in for RawImage (UnityEngine.UI): graphic showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }
}
