/*
 * Steers a RelayDrone with keyboard and mouse. Taking control blocks the pause and player pages.
 * When the headset camera sits under an SDK_PSimInputSimulator, it also pauses the simulator and
 * swaps to the control camera; releasing reverses all of it. Each frame while both this controller
 * and the drone are controlling, keys move the drone along its own axes, and the mouse yaws it and
 * pitches it within ±79 degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using VRTK;

public class RelayDroneController_KM : RelayDroneController
{
    [Header("Drone Controls")]
    public KeyCode control_forward = KeyCode.W;
    public KeyCode control_backward = KeyCode.S;
    public KeyCode control_left = KeyCode.A;
    public KeyCode control_right = KeyCode.D;
    public KeyCode control_up = KeyCode.E;
    public KeyCode control_down = KeyCode.Q;
    public KeyCode control_boost = KeyCode.LeftShift;
    public KeyCode control_exit = KeyCode.Escape;
    public float droneSpeed = 5f;
    public float speedBoostMult = 1.5f;
    /// <summary>
    /// 1 normally, or speedBoostMult while the boost key is held.
    /// </summary>
    protected float sprintMultiplier = 1f;
    public float droneRotationSpeed = 2.5f;

    public Camera controlCamera;
    public Image droneColorIndicator;
    public Image controllingIndicator;

    /// <summary>
    /// Last cursor position, used for deltas while the cursor is not locked.
    /// </summary>
    private Vector3 oldMousePos;

    private Transform headsetCamera;
    public Transform HeadsetCamera
    {
        get
        {
            if (headsetCamera == null)
            {
                // Looked up once and cached, and looked up again whenever the cached value is
                // null.
                headsetCamera = VRTK_DeviceFinder.HeadsetCamera();
            }
            return headsetCamera;
        }
    }

    public override void TakeControl()
    {
        if (!controlling)
        {
            base.TakeControl();
            droneColorIndicator.color = drone.DroneColor;
            controllingIndicator.gameObject.SetActive(true);

            PausePage.toggleable = false;
            RelayPlayerPage.toggleable = false;

            var sim = HeadsetCamera.gameObject.GetComponentInParent<SDK_PSimInputSimulator>();
            // Without the simulator, only the flag, indicators and pages change; the cameras stay
            // as they are.
            if (sim != null)
            {
                sim.Pause();
                HeadsetCamera.gameObject.SetActive(false);
                controlCamera.gameObject.SetActive(true);
            }
        }
    }

    public override void ReleaseControl()
    {
        if (controlling)
        {
            base.ReleaseControl();
            controllingIndicator.gameObject.SetActive(false);

            var sim = HeadsetCamera.gameObject.GetComponentInParent<SDK_PSimInputSimulator>();
            if (sim != null)
            {
                sim.Resume();
                HeadsetCamera.gameObject.SetActive(true);
                controlCamera.gameObject.SetActive(false);
            }

            PausePage.toggleable = true;
            RelayPlayerPage.toggleable = true;
        }
    }

    private void Awake()
    {
        controlCamera.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (drone.controlling && controlling)
        {
            if (Input.GetKeyDown(control_exit))
            {
                // Goes through the drone so every controller releases; the return skips movement
                // for this frame.
                drone.ReleaseControl();
                return;
            }
            if (Input.GetKey(control_boost))
            {
                sprintMultiplier = speedBoostMult;
            }
            else
            {
                sprintMultiplier = 1f;
            }

            UpdatePosition();
            UpdateRotation();
        }
    }

    protected virtual void UpdatePosition()
    {
        // Example: a 0.02 s frame, speed 5 and boost 1.5 give 0.15 units per held key; opposite
        // keys cancel out.
        float moveAmount = Time.deltaTime * droneSpeed * sprintMultiplier;
        if (Input.GetKey(control_forward))
        {
            // The axes are the drone's own, so a pitched drone climbs or dives when moving
            // forward.
            drone.transform.position += drone.transform.forward * moveAmount;
        }
        if (Input.GetKey(control_backward))
        {
            drone.transform.position += -drone.transform.forward * moveAmount;
        }
        if (Input.GetKey(control_left))
        {
            drone.transform.position += -drone.transform.right * moveAmount;
        }
        if (Input.GetKey(control_right))
        {
            drone.transform.position += drone.transform.right * moveAmount;
        }
        if (Input.GetKey(control_up))
        {
            drone.transform.position += drone.transform.up * moveAmount;
        }
        if (Input.GetKey(control_down))
        {
            drone.transform.position += -drone.transform.up * moveAmount;
        }
    }

    protected virtual void UpdateRotation()
    {
        Vector3 mouseDelta = GetMouseDelta();
        Vector3 rot = drone.transform.localRotation.eulerAngles;
        rot.y += (mouseDelta * droneRotationSpeed).x;
        drone.transform.localRotation = Quaternion.Euler(rot);

        // Pitch is read in world space and mapped to -180..180; for example, 350 becomes -10.
        rot = drone.transform.rotation.eulerAngles;
        if (rot.x > 180)
        {
            rot.x -= 360;
        }
        // Pitch changes only while it is strictly inside ±80 and is then clamped to ±79, so 78
        // plus 2.5 gives 79. Vertical mouse movement is inverted, so moving the mouse up raises
        // the nose.
        if (rot.x < 80 && rot.x > -80)
        {
            rot.x += (mouseDelta * droneRotationSpeed).y * -1;
            rot.x = Mathf.Clamp(rot.x, -79, 79);
            drone.transform.rotation = Quaternion.Euler(rot);
        }
    }

    protected virtual Vector3 GetMouseDelta()
    {
        if (Cursor.lockState == CursorLockMode.Locked)
        {
            // Locked cursor: the raw mouse axes, halved.
            return new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * 0.5f;
        }
        else
        {
            // Unlocked cursor: pixel movement since the previous unlocked call; for example, x at
            // 640 then 650 gives 10.
            Vector3 delta = Input.mousePosition - oldMousePos;
            oldMousePos = Input.mousePosition;
            return delta;
        }
    }
}
