/*
 * A ScrollRect whose drag handlers are empty, so dragging with the pointer no longer scrolls its
 * content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRect_NoDrag : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData)
    {

    }

    public override void OnDrag(PointerEventData eventData)
    {

    }

    public override void OnEndDrag(PointerEventData eventData)
    {

    }
}
