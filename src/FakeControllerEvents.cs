/*
 * Drives a VRTK_ControllerEvents component from code. Each public method updates the matching
 * state flag through SetControllerEvent and raises the matching VRTK event with a fixed pressure
 * weight. When useKeyboardInput is set, Update turns key presses and releases into ordered runs of
 * these calls. The target component is looked up lazily among this object's children and cached.
 * Release and end methods pass no weight. The Other Events methods build event args without
 * touching any flag.
 */
using UnityEngine;
using VRTK;

public class FakeControllerEvents : MonoBehaviour
{
    /// <summary>
    /// Null until the ControllerEvents property is first read.
    /// </summary>
    VRTK_ControllerEvents controllerEvents;
    public VRTK_ControllerEvents ControllerEvents
    {
        get
        {
            // A failed lookup leaves the cache null, so every access searches again and the calls
            // below dereference null. A VRTK_ControllerEvents must therefore sit on this object or
            // one of its children.
            if (controllerEvents == null)
            {
                controllerEvents = GetComponentInChildren<VRTK_ControllerEvents>();
            }
            return controllerEvents;
        }
    }
    /// <summary>
    /// Off by default, so Update does nothing until it is set. The methods below still work when
    /// they are called directly.
    /// </summary>
    public bool useKeyboardInput = false;
    public KeyCode triggerButton = KeyCode.Keypad1;
    public KeyCode gripButton = KeyCode.Keypad2;
    public KeyCode touchpadButton = KeyCode.Keypad3;
    public KeyCode buttonOneButton = KeyCode.Keypad4;
    public KeyCode buttonTwoButton = KeyCode.Keypad5;
    public KeyCode startMenuButton = KeyCode.Keypad6;
    /// <summary>
    /// These are the pressures handed to SetControllerEvent at each stage. They rise from touch at
    /// 0.01, through hairline at 0.1 and press at 0.5, up to click at 1.
    /// </summary>
    public float touchWeight = 0.01f;
    public float hairlinePressWeight = 0.1f;
    public float pressWeight = 0.5f;
    public float clickedWeight = 1f;

    protected virtual void Update()
    {
        if (useKeyboardInput)
        {
            // A key press replays a full pull in order: touch, then press, then click. Listeners
            // therefore see the touched state set before the press and click events arrive.
            if (Input.GetKeyDown(triggerButton))
            {
                OnTriggerTouchStart();
                OnTriggerPressed();
                OnTriggerClicked();
            }
            else if (Input.GetKeyUp(triggerButton))
            {
                // Release runs the same steps in reverse: unclick, release, then touch end. Each
                // state is cleared after the states stacked on top of it.
                OnTriggerUnclicked();
                OnTriggerReleased();
                OnTriggerTouchEnd();
            }

            // Grip follows the trigger sequence, including the click stage.
            if (Input.GetKeyDown(gripButton))
            {
                OnGripTouchStart();
                OnGripPressed();
                OnGripClicked();
            }
            else if (Input.GetKeyUp(gripButton))
            {
                OnGripUnclicked();
                OnGripReleased();
                OnGripTouchEnd();
            }

            // The touchpad and both buttons have no click stage here, so a key press gives only
            // touch start and press.
            if (Input.GetKeyDown(touchpadButton))
            {
                OnTouchpadTouchStart();
                OnTouchpadPressed();
            }
            else if (Input.GetKeyUp(touchpadButton))
            {
                OnTouchpadReleased();
                OnTouchpadTouchEnd();
            }

            if (Input.GetKeyDown(buttonOneButton))
            {
                OnButtonOneTouchStart();
                OnButtonOnePressed();
            }
            else if (Input.GetKeyUp(buttonOneButton))
            {
                OnButtonOneReleased();
                OnButtonOneTouchEnd();
            }

            if (Input.GetKeyDown(buttonTwoButton))
            {
                OnButtonTwoTouchStart();
                OnButtonTwoPressed();
            }
            else if (Input.GetKeyUp(buttonTwoButton))
            {
                OnButtonTwoReleased();
                OnButtonTwoTouchEnd();
            }

            // The start menu has no touch stage, so the key maps only to press and release.
            if (Input.GetKeyDown(startMenuButton))
            {
                OnStartMenuPressed();
            }
            else if (Input.GetKeyUp(startMenuButton))
            {
                OnStartMenuReleased();
            }
        }
    }

    #region Trigger Events
    public virtual void OnTriggerPressed()
    {
        // The flag goes in by ref so that SetControllerEvent can write the controller's pressed
        // state. The args it returns, built with pressWeight as the pressure, are then handed to
        // the event.
        ControllerEvents.OnTriggerPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerPressed, true, pressWeight));
    }

    public virtual void OnTriggerReleased()
    {
        // Release passes no weight, so the pressure is left to SetControllerEvent's default.
        ControllerEvents.OnTriggerReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerPressed, false));
    }

    public virtual void OnTriggerTouchStart()
    {
        // Touch uses the smallest weight, 0.01, as the first stage of a pull.
        ControllerEvents.OnTriggerTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerTouched, true, touchWeight));
    }

    public virtual void OnTriggerTouchEnd()
    {
        ControllerEvents.OnTriggerTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerTouched, false));
    }

    /// <summary>
    /// No key in Update reaches the hairline methods. They fire only through a direct call, with
    /// the 0.1 hairline weight.
    /// </summary>
    public virtual void OnTriggerHairlineStart()
    {
        ControllerEvents.OnTriggerHairlineStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerHairlinePressed, true, hairlinePressWeight));
    }

    public virtual void OnTriggerHairlineEnd()
    {
        ControllerEvents.OnTriggerHairlineEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerHairlinePressed, false));
    }

    public virtual void OnTriggerClicked()
    {
        // The clicked flag is set with the full weight of 1.
        ControllerEvents.OnTriggerClicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerClicked, true, clickedWeight));
    }

    public virtual void OnTriggerUnclicked()
    {
        ControllerEvents.OnTriggerUnclicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerClicked, false));
    }

    public virtual void OnTriggerAxisChanged()
    {
        // Axis methods set the axis-changed flag with touchWeight as the pressure, so each call
        // reports 0.01. No axis value is supplied from this class.
        ControllerEvents.OnTriggerAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerAxisChanged, true, touchWeight));
    }

    public virtual void OnTriggerSenseAxisChanged()
    {
        // The sense axis works like the trigger axis above, and it also has no key in Update.
        ControllerEvents.OnTriggerSenseAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerSenseAxisChanged, true, touchWeight));
    }
    #endregion

    #region Grip Events
    public virtual void OnGripPressed()
    {
        // The grip press uses the same 0.5 weight as the trigger press.
        ControllerEvents.OnGripPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripPressed, true, pressWeight));
    }

    public virtual void OnGripReleased()
    {
        ControllerEvents.OnGripReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripPressed, false));
    }

    public virtual void OnGripTouchStart()
    {
        ControllerEvents.OnGripTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripTouched, true, touchWeight));
    }

    public virtual void OnGripTouchEnd()
    {
        ControllerEvents.OnGripTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripTouched, false));
    }

    public virtual void OnGripHairlineStart()
    {
        // Grip hairline, like trigger hairline, is reachable only by calling it directly.
        ControllerEvents.OnGripHairlineStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripHairlinePressed, true, hairlinePressWeight));
    }

    public virtual void OnGripHairlineEnd()
    {
        ControllerEvents.OnGripHairlineEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripHairlinePressed, false));
    }

    public virtual void OnGripClicked()
    {
        // The grip click stage is only reached from Update after grip touch start and grip press
        // have run.
        ControllerEvents.OnGripClicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripClicked, true, clickedWeight));
    }

    public virtual void OnGripUnclicked()
    {
        ControllerEvents.OnGripUnclicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripClicked, false));
    }

    public virtual void OnGripAxisChanged()
    {
        // The grip axis flag is set with the 0.01 touch weight and no axis value.
        ControllerEvents.OnGripAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripAxisChanged, true, touchWeight));
    }
    #endregion

    #region Touchpad Events
    public virtual void OnTouchpadPressed()
    {
        // Touchpad press carries pressWeight, though Update never adds a click after it.
        ControllerEvents.OnTouchpadPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadPressed, true, pressWeight));
    }

    public virtual void OnTouchpadReleased()
    {
        ControllerEvents.OnTouchpadReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadPressed, false));
    }

    public virtual void OnTouchpadTouchStart()
    {
        ControllerEvents.OnTouchpadTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTouched, true, touchWeight));
    }

    public virtual void OnTouchpadTouchEnd()
    {
        ControllerEvents.OnTouchpadTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTouched, false));
    }

    public virtual void OnTouchpadAxisChanged()
    {
        // Touchpad axis changes carry no position from this class, only the 0.01 weight.
        ControllerEvents.OnTouchpadAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadAxisChanged, true, touchWeight));
    }

    public virtual void OnTouchpadSenseAxisChanged()
    {
        ControllerEvents.OnTouchpadSenseAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadSenseAxisChanged, true, touchWeight));
    }

    public virtual void OnTouchpadTwoPressed()
    {
        // The second touchpad uses the same weights as the first, but Update has no key for it.
        ControllerEvents.OnTouchpadTwoPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoPressed, true, pressWeight));
    }

    public virtual void OnTouchpadTwoReleased()
    {
        ControllerEvents.OnTouchpadTwoReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoPressed, false));
    }

    public virtual void OnTouchpadTwoTouchStart()
    {
        ControllerEvents.OnTouchpadTwoTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoTouched, true, touchWeight));
    }

    public virtual void OnTouchpadTwoTouchEnd()
    {
        ControllerEvents.OnTouchpadTwoTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoTouched, false));
    }

    public virtual void OnTouchpadTwoAxisChanged()
    {
        // As with the other axis methods, touchWeight serves as the pressure here.
        ControllerEvents.OnTouchpadTwoAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoAxisChanged, true, touchWeight));
    }
    #endregion

    #region Button One Events
    public virtual void OnButtonOneTouchStart()
    {
        // Button one's touch is raised before its press when a key is held down.
        ControllerEvents.OnButtonOneTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOneTouched, true, touchWeight));
    }

    public virtual void OnButtonOneTouchEnd()
    {
        ControllerEvents.OnButtonOneTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOneTouched, false));
    }

    public virtual void OnButtonOnePressed()
    {
        // Button one press uses pressWeight, and there is no click stage for it.
        ControllerEvents.OnButtonOnePressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOnePressed, true, pressWeight));
    }

    public virtual void OnButtonOneReleased()
    {
        ControllerEvents.OnButtonOneReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOnePressed, false));
    }
    #endregion

    #region Button Two Events
    public virtual void OnButtonTwoTouchStart()
    {
        // Button two follows the same touch and press pattern as button one.
        ControllerEvents.OnButtonTwoTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoTouched, true, touchWeight));
    }

    public virtual void OnButtonTwoTouchEnd()
    {
        ControllerEvents.OnButtonTwoTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoTouched, false));
    }

    public virtual void OnButtonTwoPressed()
    {
        // Button two press is raised right after its touch start in Update.
        ControllerEvents.OnButtonTwoPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoPressed, true, pressWeight));
    }

    public virtual void OnButtonTwoReleased()
    {
        ControllerEvents.OnButtonTwoReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoPressed, false));
    }
    #endregion

    #region Start Menu Events
    public virtual void OnStartMenuPressed()
    {
        // Start menu press sets startMenuPressed with pressWeight and has no touch event paired
        // with it.
        ControllerEvents.OnStartMenuPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.startMenuPressed, true, pressWeight));
    }

    public virtual void OnStartMenuReleased()
    {
        ControllerEvents.OnStartMenuReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.startMenuPressed, false));
    }
    #endregion

    #region Other Events
    public virtual void OnControllerEnabled()
    {
        // The parameterless SetControllerEvent builds args with no state flag, so these events
        // change no pressed or touched field.
        ControllerEvents.OnControllerEnabled(ControllerEvents.SetControllerEvent());
    }

    public virtual void OnControllerDisabled()
    {
        ControllerEvents.OnControllerDisabled(ControllerEvents.SetControllerEvent());
    }

    public virtual void OnControllerIndexChanged()
    {
        // No new index is supplied here. Only the event is raised.
        ControllerEvents.OnControllerIndexChanged(ControllerEvents.SetControllerEvent());
    }

    public virtual void OnControllerModelAvailable()
    {
        // Like the other lifecycle events, this one can only be raised by calling it directly.
        ControllerEvents.OnControllerModelAvailable(ControllerEvents.SetControllerEvent());
    }

    public virtual void OnControllerVisible()
    {
        ControllerEvents.OnControllerVisible(ControllerEvents.SetControllerEvent());
    }

    public virtual void OnControllerHidden()
    {
        ControllerEvents.OnControllerHidden(ControllerEvents.SetControllerEvent());
    }
    #endregion
}
