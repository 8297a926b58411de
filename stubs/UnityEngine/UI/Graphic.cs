// Stand-in for Graphic (UnityEngine.UI): base UI visual holding colour, material and raycast flag.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        static Material s_DefaultGraphicMaterial;

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ??= new Material { name = "Default UI Material" };

        public virtual Color color { get => m_Color; set => m_Color = value; }

        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial; set => m_Material = value; }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
    }
}
