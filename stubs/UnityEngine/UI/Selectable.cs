// Stand-in for Selectable (UnityEngine.UI): base of interactive controls.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public virtual bool IsInteractable() => m_Interactable;
    }
}
