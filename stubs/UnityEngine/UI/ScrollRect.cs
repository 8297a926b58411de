// Stand-in for ScrollRect (UnityEngine.UI): drags and scroll wheel move the content's local position.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [SerializeField] Transform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [NonSerialized] bool m_Dragging;

        public Transform content { get => m_Content; set => m_Content = value; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled) m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Dragging && isActiveAndEnabled) Move(eventData.delta);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!isActiveAndEnabled) return;
            Vector2 d = data.scrollDelta;
            d.y *= -1; // wheel up moves content down, as Unity
            if (m_Vertical && !m_Horizontal) { if (Math.Abs(d.x) > Math.Abs(d.y)) d.y = d.x; d.x = 0; }
            if (m_Horizontal && !m_Vertical) { if (Math.Abs(d.y) > Math.Abs(d.x)) d.x = d.y; d.y = 0; }
            Move(d * m_ScrollSensitivity);
        }

        void Move(Vector2 d)
        {
            if (m_Content == null) return;
            m_Content.localPosition += new Vector3(m_Horizontal ? d.x : 0f, m_Vertical ? d.y : 0f, 0f);
        }
    }
}
