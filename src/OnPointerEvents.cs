/*
 * Relays Unity's five pointer callbacks (enter, exit, down, up and click) to matching UnityEvents
 * that can be assigned in the inspector, logging the callback name first when debugging is on. The
 * PointerEventData is not passed on, so listeners learn only which kind of event happened. The
 * handlers are virtual, so a subclass can add its own response.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnPointerEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public bool debugging;
    public UnityEvent PointerEnter;
    public UnityEvent PointerExit;
    public UnityEvent PointerDown;
    public UnityEvent PointerUp;
    public UnityEvent PointerClick;

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log("OnPointerEnter");
        }
        PointerEnter?.Invoke();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log("OnPointerExit");
        }
        PointerExit?.Invoke();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log("OnPointerDown");
        }
        PointerDown?.Invoke();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log("OnPointerUp");
        }
        PointerUp?.Invoke();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log("OnPointerClick");
        }
        PointerClick?.Invoke();
    }
}
