/*
 * Open and closed state for a UI element, reported through UnityEvents and mirrored into the
 * Animator bool "open" when an Animator is found. Open and Close do nothing when the state already
 * matches. Opened and Closed are not called from Open or Close. Only Closed deactivates the
 * object, so with enableOnOpen the object stays active until something calls Closed.
 */
using UnityEngine;
using UnityEngine.Events;

public class OpenAndClose : MonoBehaviour
{
    [SerializeField] protected Animator animator;
    public Animator Animator {
        get
        {
            if(animator == null)
            {
                animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    public bool enableOnOpen = false;
    public UnityEvent onOpen;
    public UnityEvent onOpened;
    public UnityEvent onClose;
    public UnityEvent onClosed;

    protected bool isOpen;

    public virtual void Open()
    {
        if(isOpen)
        {
            return;
        }

        if (enableOnOpen && !gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        onOpen?.Invoke();
        if (Animator != null)
        {
            Animator.SetBool("open", true);
        }
        isOpen = true;
    }

    public virtual void Opened()
    {
        onOpened?.Invoke();
    }

    public virtual void Close()
    {
        if (!isOpen)
        {
            return;
        }

        if (Animator != null)
        {
            Animator.SetBool("open", false);
        }
        isOpen = false;
        onClose?.Invoke();
    }

    public virtual void Closed()
    {
        onClosed?.Invoke();
        if (enableOnOpen && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
