// Stand-in for VRTK (VRTK): a controller's button states and events, fed by the loaded setup's controller SDK or by callers.
using System;
using UnityEngine;
using Args = VRTK.ControllerInteractionEventArgs;
using Handler = VRTK.ControllerInteractionEventHandler;

namespace VRTK
{
    public struct ControllerInteractionEventArgs
    {
        public float buttonPressure;
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public enum ButtonAlias
        {
            Undefined, TriggerHairline, TriggerTouch, TriggerPress, TriggerClick, GripHairline, GripTouch, GripPress, GripClick,
            TouchpadTouch, TouchpadPress, TouchpadTwoTouch, TouchpadTwoPress, ButtonOneTouch, ButtonOnePress, ButtonTwoTouch,
            ButtonTwoPress, StartMenuPress
        }

        [NonSerialized] public bool triggerPressed, triggerTouched, triggerHairlinePressed, triggerClicked, triggerAxisChanged, triggerSenseAxisChanged;
        [NonSerialized] public bool gripPressed, gripTouched, gripHairlinePressed, gripClicked, gripAxisChanged;
        [NonSerialized] public bool touchpadPressed, touchpadTouched, touchpadAxisChanged, touchpadSenseAxisChanged;
        [NonSerialized] public bool touchpadTwoPressed, touchpadTwoTouched, touchpadTwoAxisChanged;
        [NonSerialized] public bool buttonOnePressed, buttonOneTouched, buttonTwoPressed, buttonTwoTouched, startMenuPressed;
        [NonSerialized] public Vector2 touchpadAxis;

        public event Handler TriggerPressed, TriggerReleased, TriggerTouchStart, TriggerTouchEnd, TriggerHairlineStart,
            TriggerHairlineEnd, TriggerClicked, TriggerUnclicked, TriggerAxisChanged, TriggerSenseAxisChanged;
        public event Handler GripPressed, GripReleased, GripTouchStart, GripTouchEnd, GripHairlineStart, GripHairlineEnd,
            GripClicked, GripUnclicked, GripAxisChanged;
        public event Handler TouchpadPressed, TouchpadReleased, TouchpadTouchStart, TouchpadTouchEnd, TouchpadAxisChanged,
            TouchpadSenseAxisChanged, TouchpadTwoPressed, TouchpadTwoReleased, TouchpadTwoTouchStart, TouchpadTwoTouchEnd, TouchpadTwoAxisChanged;
        public event Handler ButtonOneTouchStart, ButtonOneTouchEnd, ButtonOnePressed, ButtonOneReleased,
            ButtonTwoTouchStart, ButtonTwoTouchEnd, ButtonTwoPressed, ButtonTwoReleased, StartMenuPressed, StartMenuReleased;
        public event Handler ControllerEnabled, ControllerDisabled, ControllerIndexChanged, ControllerModelAvailable,
            ControllerVisible, ControllerHidden;

        private Handler undefinedAlias;
        // Last state the controller SDK reported for each polled button (see Update).
        [NonSerialized] protected bool[] sdkButtons = new bool[6];

        public virtual Vector2 GetTouchpadAxis() => touchpadAxis;

        public virtual Args SetControllerEvent()
        {
            bool unused = false;
            return SetControllerEvent(ref unused);
        }

        /// <summary>
        /// Unlike VRTK, the arguments carry only the pressure, not the controller reference or the
        /// touchpad axis and angle.
        /// </summary>
        public virtual Args SetControllerEvent(ref bool buttonBool, bool value = false, float buttonPressure = 0f)
        {
            buttonBool = value;
            return new Args { buttonPressure = buttonPressure };
        }

        // startEvent: the alias's press/start event, else its release/end event.
        public virtual void SubscribeToButtonAliasEvent(ButtonAlias givenButton, bool startEvent, Handler callbackMethod)
            => AliasEvent(givenButton, startEvent) += callbackMethod;

        public virtual void UnsubscribeToButtonAliasEvent(ButtonAlias givenButton, bool startEvent, Handler callbackMethod)
            => AliasEvent(givenButton, startEvent) -= callbackMethod;

        protected ref Handler AliasEvent(ButtonAlias alias, bool start)
        {
            switch (alias)
            {
                case ButtonAlias.TriggerHairline: return ref start ? ref TriggerHairlineStart : ref TriggerHairlineEnd;
                case ButtonAlias.TriggerTouch: return ref start ? ref TriggerTouchStart : ref TriggerTouchEnd;
                case ButtonAlias.TriggerPress: return ref start ? ref TriggerPressed : ref TriggerReleased;
                case ButtonAlias.TriggerClick: return ref start ? ref TriggerClicked : ref TriggerUnclicked;
                case ButtonAlias.GripHairline: return ref start ? ref GripHairlineStart : ref GripHairlineEnd;
                case ButtonAlias.GripTouch: return ref start ? ref GripTouchStart : ref GripTouchEnd;
                case ButtonAlias.GripPress: return ref start ? ref GripPressed : ref GripReleased;
                case ButtonAlias.GripClick: return ref start ? ref GripClicked : ref GripUnclicked;
                case ButtonAlias.TouchpadTouch: return ref start ? ref TouchpadTouchStart : ref TouchpadTouchEnd;
                case ButtonAlias.TouchpadPress: return ref start ? ref TouchpadPressed : ref TouchpadReleased;
                case ButtonAlias.TouchpadTwoTouch: return ref start ? ref TouchpadTwoTouchStart : ref TouchpadTwoTouchEnd;
                case ButtonAlias.TouchpadTwoPress: return ref start ? ref TouchpadTwoPressed : ref TouchpadTwoReleased;
                case ButtonAlias.ButtonOneTouch: return ref start ? ref ButtonOneTouchStart : ref ButtonOneTouchEnd;
                case ButtonAlias.ButtonOnePress: return ref start ? ref ButtonOnePressed : ref ButtonOneReleased;
                case ButtonAlias.ButtonTwoTouch: return ref start ? ref ButtonTwoTouchStart : ref ButtonTwoTouchEnd;
                case ButtonAlias.ButtonTwoPress: return ref start ? ref ButtonTwoPressed : ref ButtonTwoReleased;
                case ButtonAlias.StartMenuPress: return ref start ? ref StartMenuPressed : ref StartMenuReleased;
                default: return ref undefinedAlias;
            }
        }

        // Polls the loaded setup's controller SDK and raises pressed/released when a button changes.
        protected virtual void Update()
        {
            // Only six press states are polled; unlike VRTK, touches, hairline, clicks and axis
            // values are never read here, so those flags and events change only when callers set
            // or raise them.
            SDK_BaseController sdk = VRTK_SDK_Bridge.GetControllerSDK();
            if (sdk == null)
            {
                return;
            }
            Poll(sdk, 0, "Trigger", ref triggerPressed, OnTriggerPressed, OnTriggerReleased);
            Poll(sdk, 1, "Grip", ref gripPressed, OnGripPressed, OnGripReleased);
            Poll(sdk, 2, "TouchpadPress", ref touchpadPressed, OnTouchpadPressed, OnTouchpadReleased);
            Poll(sdk, 3, "ButtonOne", ref buttonOnePressed, OnButtonOnePressed, OnButtonOneReleased);
            Poll(sdk, 4, "ButtonTwo", ref buttonTwoPressed, OnButtonTwoPressed, OnButtonTwoReleased);
            Poll(sdk, 5, "StartMenu", ref startMenuPressed, OnStartMenuPressed, OnStartMenuReleased);
        }

        protected virtual void Poll(SDK_BaseController sdk, int index, string button, ref bool state, Action<Args> pressed, Action<Args> released)
        {
            bool down = sdk.IsButtonPressed(gameObject, button);
            if (down == sdkButtons[index])
            {
                return;
            }
            sdkButtons[index] = down;
            if (down)
            {
                // Presses report a pressure of 1 and releases 0, rather than the trigger or grip
                // axis value VRTK passes.
                pressed(SetControllerEvent(ref state, true, 1f));
            }
            else
            {
                released(SetControllerEvent(ref state, false));
            }
        }

        public virtual void OnTriggerPressed(Args e) => TriggerPressed?.Invoke(this, e);
        public virtual void OnTriggerReleased(Args e) => TriggerReleased?.Invoke(this, e);
        public virtual void OnTriggerTouchStart(Args e) => TriggerTouchStart?.Invoke(this, e);
        public virtual void OnTriggerTouchEnd(Args e) => TriggerTouchEnd?.Invoke(this, e);
        public virtual void OnTriggerHairlineStart(Args e) => TriggerHairlineStart?.Invoke(this, e);
        public virtual void OnTriggerHairlineEnd(Args e) => TriggerHairlineEnd?.Invoke(this, e);
        public virtual void OnTriggerClicked(Args e) => TriggerClicked?.Invoke(this, e);
        public virtual void OnTriggerUnclicked(Args e) => TriggerUnclicked?.Invoke(this, e);
        public virtual void OnTriggerAxisChanged(Args e) => TriggerAxisChanged?.Invoke(this, e);
        public virtual void OnTriggerSenseAxisChanged(Args e) => TriggerSenseAxisChanged?.Invoke(this, e);

        public virtual void OnGripPressed(Args e) => GripPressed?.Invoke(this, e);
        public virtual void OnGripReleased(Args e) => GripReleased?.Invoke(this, e);
        public virtual void OnGripTouchStart(Args e) => GripTouchStart?.Invoke(this, e);
        public virtual void OnGripTouchEnd(Args e) => GripTouchEnd?.Invoke(this, e);
        public virtual void OnGripHairlineStart(Args e) => GripHairlineStart?.Invoke(this, e);
        public virtual void OnGripHairlineEnd(Args e) => GripHairlineEnd?.Invoke(this, e);
        public virtual void OnGripClicked(Args e) => GripClicked?.Invoke(this, e);
        public virtual void OnGripUnclicked(Args e) => GripUnclicked?.Invoke(this, e);
        public virtual void OnGripAxisChanged(Args e) => GripAxisChanged?.Invoke(this, e);

        public virtual void OnTouchpadPressed(Args e) => TouchpadPressed?.Invoke(this, e);
        public virtual void OnTouchpadReleased(Args e) => TouchpadReleased?.Invoke(this, e);
        public virtual void OnTouchpadTouchStart(Args e) => TouchpadTouchStart?.Invoke(this, e);
        public virtual void OnTouchpadTouchEnd(Args e) => TouchpadTouchEnd?.Invoke(this, e);
        public virtual void OnTouchpadAxisChanged(Args e) => TouchpadAxisChanged?.Invoke(this, e);
        public virtual void OnTouchpadSenseAxisChanged(Args e) => TouchpadSenseAxisChanged?.Invoke(this, e);
        public virtual void OnTouchpadTwoPressed(Args e) => TouchpadTwoPressed?.Invoke(this, e);
        public virtual void OnTouchpadTwoReleased(Args e) => TouchpadTwoReleased?.Invoke(this, e);
        public virtual void OnTouchpadTwoTouchStart(Args e) => TouchpadTwoTouchStart?.Invoke(this, e);
        public virtual void OnTouchpadTwoTouchEnd(Args e) => TouchpadTwoTouchEnd?.Invoke(this, e);
        public virtual void OnTouchpadTwoAxisChanged(Args e) => TouchpadTwoAxisChanged?.Invoke(this, e);

        public virtual void OnButtonOneTouchStart(Args e) => ButtonOneTouchStart?.Invoke(this, e);
        public virtual void OnButtonOneTouchEnd(Args e) => ButtonOneTouchEnd?.Invoke(this, e);
        public virtual void OnButtonOnePressed(Args e) => ButtonOnePressed?.Invoke(this, e);
        public virtual void OnButtonOneReleased(Args e) => ButtonOneReleased?.Invoke(this, e);
        public virtual void OnButtonTwoTouchStart(Args e) => ButtonTwoTouchStart?.Invoke(this, e);
        public virtual void OnButtonTwoTouchEnd(Args e) => ButtonTwoTouchEnd?.Invoke(this, e);
        public virtual void OnButtonTwoPressed(Args e) => ButtonTwoPressed?.Invoke(this, e);
        public virtual void OnButtonTwoReleased(Args e) => ButtonTwoReleased?.Invoke(this, e);
        public virtual void OnStartMenuPressed(Args e) => StartMenuPressed?.Invoke(this, e);
        public virtual void OnStartMenuReleased(Args e) => StartMenuReleased?.Invoke(this, e);

        public virtual void OnControllerEnabled(Args e) => ControllerEnabled?.Invoke(this, e);
        public virtual void OnControllerDisabled(Args e) => ControllerDisabled?.Invoke(this, e);
        public virtual void OnControllerIndexChanged(Args e) => ControllerIndexChanged?.Invoke(this, e);
        public virtual void OnControllerModelAvailable(Args e) => ControllerModelAvailable?.Invoke(this, e);
        public virtual void OnControllerVisible(Args e) => ControllerVisible?.Invoke(this, e);
        public virtual void OnControllerHidden(Args e) => ControllerHidden?.Invoke(this, e);
    }
}
