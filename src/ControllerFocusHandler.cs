/*
 * Lets an object take part in player focus. A PlayerFocusProvider calls Focused and Unfocused, and
 * the handler records which provider holds it and raises OnFocus or OnUnfocus. The provider reads
 * the public flags when it chooses or drops a focus.
 */
using UnityEngine;
using UnityEngine.Events;
using VRTK;

public class ControllerFocusHandler : MonoBehaviour
{
    public bool focusOnEnable = false;
    [Header("Focus")]
    public bool focusIfTransforming = true;
    public bool focusIfTouching = true;
    public bool focusIfUIHovering = true;
    [Header("Unfocus")]
    public bool unfocusOnSecondFocusButtonPress = true;
    public bool unfocusOnTeleport = true;
    public bool unfocusOnGrab = true;
    public bool unfocusOnTransform = true;
    public UnityEvent OnFocus;
    public UnityEvent OnUnfocus;
    [SerializeField]
    protected PlayerFocusProvider focuser = null;
    public bool IsFocused { get { return focuser != null; } }

    public virtual void Focused(PlayerFocusProvider focuser)
    {
        // While one provider holds the handler, another cannot take it over. A null provider is
        // ignored.
        if (!IsFocused)
        {
            if (focuser == null)
            {
                return;
            }

            this.focuser = focuser;
            OnFocus?.Invoke();
        }
    }

    public virtual void Unfocused(PlayerFocusProvider focuser)
    {
        if (IsFocused)
        {
            // Only the provider that focused this handler can clear it.
            if (focuser != this.focuser)
            {
                return;
            }

            this.focuser = null;
            OnUnfocus?.Invoke();
        }
    }

    public virtual void ForceUnfocus()
    {
        if (focuser != null)
        {
            // Going through the provider clears the provider's current focus first, and the
            // provider then calls Unfocused back here.
            focuser.ForceUnfocus(this);
        }
    }

    protected virtual void OnDisable()
    {
        ForceUnfocus();
    }
}
