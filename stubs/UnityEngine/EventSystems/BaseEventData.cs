// Stand-in for BaseEventData (UnityEngine.EventSystems): data passed to event handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
}
