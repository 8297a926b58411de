// Stand-in for EventSystem (UnityEngine.EventSystems): the type the pointer event data is made with.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
