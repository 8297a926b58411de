// Stand-in for Selectable (UnityEngine.UI): base of interactive controls.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
    }
}
