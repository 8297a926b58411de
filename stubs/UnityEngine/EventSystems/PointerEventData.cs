// Stand-in for PointerEventData (UnityEngine.EventSystems): pointer state given to pointer/drag handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public List<GameObject> hovered = new List<GameObject>();
        public Vector2 delta;
        public InputButton button;
    }
}
