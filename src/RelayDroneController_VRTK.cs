/*
 * Steers a RelayDrone with two touchpad joysticks inside a control center. Taking control detaches
 * and shows the control center, points its DroneViewer at the drone and picks up its joysticks.
 * Releasing hides the control center and parents it back under this object. Each frame while
 * controlling, the left stick's tilt moves the drone and the right stick's tilt yaws and pitches
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using VRTK;

public class RelayDroneController_VRTK : RelayDroneController
{
    public float movement = 0.25f;
    public float rotation = 0.25f;

    public GameObject controlCenter;
    private string controlCenterPath = "ControlCenter";
    public Transform leftJoystick;
    public Transform rightJoystick;

    public override void TakeControl()
    {
        if (!controlling)
        {
            base.TakeControl();
            // Detached so that it no longer moves with this object while shown.
            controlCenter.transform.parent = null;
            controlCenter.SetActive(true);
            DroneViewer viewer = controlCenter.GetComponentInChildren<DroneViewer>();
            viewer.Initialize(drone);
            // The viewer's close button releases the drone, with one listener however often control
            // is taken.
            viewer.GetComponentInChildren<Button>().onClick.RemoveListener(drone.ReleaseControl);
            viewer.GetComponentInChildren<Button>().onClick.AddListener(drone.ReleaseControl);

            VRTKTouchpadJoystick joystick = controlCenter.GetComponentInChildren<VRTKTouchpadJoystick>();
            leftJoystick = joystick.leftJoystick;
            rightJoystick = joystick.rightJoystick;
        }
    }

    public override void ReleaseControl()
    {
        if (controlling)
        {
            base.ReleaseControl();
            // Skipped when the control center has already been destroyed.
            if (controlCenter != null)
            {
                controlCenter.SetActive(false);
                controlCenter.transform.parent = transform;
            }
        }
    }

    protected virtual void Update()
    {
        if (drone.controlling && controlling)
        {
            UpdatePosition();
            UpdateRotation();
        }
    }

    protected virtual void UpdatePosition()
    {
        if (leftJoystick != null)
        {
            // Tilt is the stick's up vector projected onto its parent's plane. The world x of that
            // vector strafes and the world z drives forward; for example, z 0.5 with a 0.02 s
            // frame and movement 0.25 gives 0.0025 units.
            Vector3 touchpadval = Vector3.ProjectOnPlane(leftJoystick.up, leftJoystick.parent.up);
            Vector2 val = new Vector2(touchpadval.x, touchpadval.z) * Time.deltaTime * movement;
            drone.transform.position += drone.transform.forward * val.y + drone.transform.right * val.x;
        }
    }

    protected virtual void UpdateRotation()
    {
        if (rightJoystick != null)
        {
            Vector3 turnPadval = Vector3.ProjectOnPlane(rightJoystick.up, rightJoystick.parent.up);
            // The right stick's x yaws and its z pitches, inverted, at up to 180 × rotation
            // degrees per second. Pitch keeps the same ±79 limit as the mouse controller.
            Vector2 val = new Vector2(turnPadval.x, turnPadval.z) * 180f * Time.deltaTime * rotation;
            Vector3 rot = drone.transform.localRotation.eulerAngles;
            rot.y += val.x;
            drone.transform.localRotation = Quaternion.Euler(rot);

            rot = drone.transform.rotation.eulerAngles;
            if (rot.x > 180)
            {
                rot.x -= 360;
            }
            if (rot.x < 80 && rot.x > -80)
            {
                rot.x += val.y * -1;
                rot.x = Mathf.Clamp(rot.x, -79, 79);
                drone.transform.rotation = Quaternion.Euler(rot);
            }
        }
    }
}
