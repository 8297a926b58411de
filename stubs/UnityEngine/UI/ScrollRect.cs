// Stand-in for ScrollRect (UnityEngine.UI): drags move the content's local position.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] Transform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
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

        /// <summary>
        /// Unlike Unity, the raw pointer delta is added to localPosition, with no conversion to
        /// local space, elasticity, inertia or clamping.
        /// </summary>
        void Move(Vector2 d)
        {
            if (m_Content == null) return;
            m_Content.localPosition += new Vector3(m_Horizontal ? d.x : 0f, m_Vertical ? d.y : 0f, 0f);
        }
    }
}
