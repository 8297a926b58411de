// Stand-in for Graphic (UnityEngine.UI): base UI visual holding a colour.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }
}
