// Stand-in for Selectable (UnityEngine.UI): base of interactive controls.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        public virtual bool IsInteractable() => m_Interactable;
    }
}
