using UnityEngine;
using VRTK;

/// <summary>
/// Tilts the control centre's joysticks by the touchpads of the left and right controllers.
/// </summary>
public class VRTKTouchpadJoystick : MonoBehaviour
{
    public Transform leftJoystick;
    public Transform rightJoystick;
    public float maxTilt = 30f;

    protected virtual void Update()
    {
        Tilt(leftJoystick, VRTK_DeviceFinder.GetControllerLeftHand());
        Tilt(rightJoystick, VRTK_DeviceFinder.GetControllerRightHand());
    }

    // Touchpad up tilts the stick forward, right tilts it right; with no controller the stick stays as it is.
    protected virtual void Tilt(Transform joystick, GameObject hand)
    {
        if (joystick == null || hand == null)
        {
            return;
        }
        VRTK_ControllerEvents controllerEvents = hand.GetComponentInChildren<VRTK_ControllerEvents>();
        if (controllerEvents != null)
        {
            Vector2 axis = controllerEvents.GetTouchpadAxis();
            joystick.localRotation = Quaternion.Euler(axis.y * maxTilt, 0f, -axis.x * maxTilt);
        }
    }
}
