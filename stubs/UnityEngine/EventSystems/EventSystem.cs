// Stand-in for EventSystem (UnityEngine.EventSystems): only tracks the current one.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        protected virtual void OnEnable()
        {
            if (current == null) current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}
