// Stand-in for MaskableGraphic (UnityEngine.UI): a Graphic that masks may clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;

        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }
}
