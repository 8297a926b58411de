/*
 * A desktop simulator rig for VRTK. Each Update reads the keyboard and mouse to manage cursor
 * locking, turn the rig, tilt the Neck child, move the rig, and keep the right hand placed
 * relative to the camera. OnEnable finds the RightHand, LeftHand and Neck children, selects the
 * right controller, passes the key aliases to the PSim controller SDK when that SDK is active, and
 * reactivates only the right hand. Pause and Resume flip a flag that makes Update return early,
 * and enable or disable VRTK interaction components on both hands. FindInScene caches the rig in a
 * static field shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class SDK_PSimInputSimulator : MonoBehaviour
{
    public enum MouseInputMode
    {
        Always,
        RequiresButtonPress
    }

    #region public variables

    [Header("Mouse Cursor Settings")]
    [Tooltip("Lock the mouse cursor to the game window.")]
    public bool lockMouseToView = true;

    [Tooltip("Whether the mouse movement always acts as input or requires a button press.")]
    public MouseInputMode mouseMovementInput;

    [Tooltip("Key used to enable mouse input if a button press is required.")]
    public KeyCode mouseMovementKey = KeyCode.Mouse2;

    [Tooltip("Key used to toggle control hints on/off.")]
    public KeyCode toggleMouseLock = KeyCode.Escape;

    [Tooltip("if true, clicking the application window will relock the mouse")]
    public bool relockMouseOnFocus = true;

    [Tooltip("Adjust the speed of the cursor movement in locked mode.")]
    public float lockedCursorMultiplier = 5f;

    [Header("Manual Adjustment Settings")]
    [Tooltip("if true, the player can still move when the mouse is not locked")]
    public bool moveWithoutMouseLock;

    [Tooltip("Adjust player movement speed.")]
    public float playerMoveMultiplier = 5f;

    [Tooltip("Adjust player rotation speed.")]
    public float playerRotationMultiplier = 0.5f;

    [Tooltip("Adjust player sprint speed.")]
    public float playerSprintMultiplier = 2f;

    [Header("Controller Settings")]
    [Tooltip("The position of the controller relative to the Neck")]
    public Vector3 controllerPosition = new Vector3(0, -0.15f, 0.3f);

    [Tooltip("The rotation of the controller relative to the Neck")]
    public Vector3 controllerRotation = Vector3.zero;

    [Header("Movement Key Binding Settings")]
    [Tooltip("Key used to move forward.")]
    public KeyCode moveForward = KeyCode.W;

    [Tooltip("Key used to move to the left.")]
    public KeyCode moveLeft = KeyCode.A;

    [Tooltip("Key used to move backwards.")]
    public KeyCode moveBackward = KeyCode.S;

    [Tooltip("Key used to move to the right.")]
    public KeyCode moveRight = KeyCode.D;

    [Tooltip("Key used to sprint.")]
    public KeyCode sprint = KeyCode.LeftShift;

    [Header("Controller Key Binding Settings")]
    [Tooltip("Key used to simulate trigger button.")]
    public KeyCode triggerAlias = KeyCode.Mouse0;

    [Tooltip("Key used to simulate grip button.")]
    public KeyCode gripAlias = KeyCode.F;

    [Tooltip("Key used to simulate touchpad button.")]
    public KeyCode touchpadAlias = KeyCode.Space;

    [Tooltip("Key used to simulate button one.")]
    public KeyCode buttonOneAlias = KeyCode.E;

    [Tooltip("Key used to simulate button two.")]
    public KeyCode buttonTwoAlias = KeyCode.R;

    [Tooltip("Key used to simulate start menu button.")]
    public KeyCode startMenuAlias = KeyCode.M;

    #endregion

    #region protected variables

    /// <summary>
    /// The Neck child, tilted vertically by the mouse while the rig itself turns horizontally.
    /// </summary>
    protected Transform head;
    protected Transform rightHand;
    protected Transform leftHand;
    /// <summary>
    /// Last mouse position, used to compute deltas while the cursor is unlocked.
    /// </summary>
    protected Vector3 oldPos;
    protected SDK_PSimControllerSimulator rightController;
    protected SDK_PSimControllerSimulator leftController;

    #endregion

    #region private variables

    /// <summary>
    /// Set every frame to playerSprintMultiplier while the sprint key is held, and back to 1
    /// otherwise.
    /// </summary>
    protected float sprintMultiplier = 1f;
    [SerializeField]
    private bool acceptingInput = true;

    /// <summary>
    /// Static, so one search serves every instance. A destroyed rig compares equal to null, which
    /// triggers a fresh search.
    /// </summary>
    protected static GameObject cachedCameraRig;
    protected Camera simulatorCamera;
    #endregion

    public bool Paused
    {
        get
        {
            return !acceptingInput;
        }
    }

    public void Pause()
    {
        acceptingInput = false;
        PauseControllerInput(true);
    }

    public void Resume()
    {
        acceptingInput = true;
        PauseControllerInput(false);
    }

    private void PauseControllerInput(bool pause)
    {
        // Before OnEnable has found the hands, both entries are null and are skipped.
        foreach (var go in new[] { rightHand?.gameObject, leftHand?.gameObject })
        {
            if (go != null)
            {
                // Each component is looked up on the hand or its children; missing ones are
                // skipped, and found ones are enabled exactly when input is not paused.
                var events = go.GetComponentInChildren<VRTK.VRTK_ControllerEvents>();
                if (events != null)
                {
                    events.enabled = !pause;
                }

                var grab = go.GetComponentInChildren<VRTK.VRTK_InteractGrab>();
                if(grab != null)
                {
                    grab.enabled = !pause;
                }

                var use = go.GetComponentInChildren<VRTK.VRTK_InteractUse>();
                if (use != null)
                {
                    use.enabled = !pause;
                }

                var pointer = go.GetComponentInChildren<VRTK.VRTK_Pointer>();
                if (pointer != null)
                {
                    pointer.enabled = !pause;
                }

                var uiPointer = go.GetComponentInChildren<VRTK.VRTK_UIPointer>();
                if (uiPointer != null)
                {
                    uiPointer.enabled = !pause;
                }
            }
        }
    }

    public static GameObject FindInScene()
    {
        if (cachedCameraRig == null)
        {
            // The search includes inactive objects.
            cachedCameraRig = VRTK_SharedMethods.FindEvenInactiveGameObject<SDK_PSimInputSimulator>(null, true);
            if (!cachedCameraRig)
            {
                VRTK_Logger.Error(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.REQUIRED_COMPONENT_MISSING_FROM_SCENE, "[VRSimulator_CameraRig]", "SDK_InputSimulator", ". check that the `VRTK/Prefabs/CameraRigs/[VRSimulator_CameraRig]` prefab been added to the scene."));
            }
        }

        return cachedCameraRig;
    }

    protected virtual void Awake()
    {
        // Registers with the SDK manager, and OnDestroy removes the registration.
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnEnable()
    {
        // The rig needs children named RightHand, LeftHand and Neck. Both hands are deactivated
        // while they are configured, and only the right one is reactivated at the end.
        rightHand = transform.Find("RightHand");
        rightHand.gameObject.SetActive(false);

        leftHand = transform.Find("LeftHand");
        leftHand.gameObject.SetActive(false);

        //Camera rig
        head = transform.Find("Neck");

        // Seeding the position keeps the first unlocked delta from starting at a stale value.
        oldPos = Input.mousePosition;

        rightController = rightHand.GetComponent<SDK_PSimControllerSimulator>();
        leftController = leftHand.GetComponent<SDK_PSimControllerSimulator>();

        rightController.selected = true;
        leftController.selected = false;

        // The as-cast yields null when another controller SDK is active, and then the key mapping
        // is skipped.
        SDK_PSimController pSimController = VRTK_SDK_Bridge.GetControllerSDK() as SDK_PSimController;
        if (pSimController != null)
        {
            Dictionary<string, KeyCode> keyMapping = new Dictionary<string, KeyCode>()
            {
                { "Trigger", triggerAlias },
                { "Grip", gripAlias },
                { "TouchpadPress", touchpadAlias },
                { "ButtonOne", buttonOneAlias },
                { "ButtonTwo", buttonTwoAlias },
                { "StartMenu", startMenuAlias }
            };
            pSimController.SetKeyMappings(keyMapping);
        }
        rightHand.gameObject.SetActive(true);
        // Passing true also finds a camera that is currently inactive.
        simulatorCamera = head.GetComponentInChildren<Camera>(true);
    }

    protected virtual void OnDestroy()
    {
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void Update()
    {
        if (!acceptingInput)
        {
            return;
        }

        // The toggle key turns locking off; while it is off, a left click turns it back on if
        // relockMouseOnFocus is set.
        if (lockMouseToView)
        {
            if (Input.GetKeyDown(toggleMouseLock))
            {
                lockMouseToView = false;
            }
        }
        else if (Input.GetKeyDown(KeyCode.Mouse0) && relockMouseOnFocus)
        {
            lockMouseToView = true;
        }

        // In RequiresButtonPress mode with locking on, the cursor is locked and hidden only while
        // the movement key is held. With locking off, pressing the key resets oldPos so the
        // unlocked delta does not jump. In Always mode, the lock state follows lockMouseToView
        // directly.
        if (mouseMovementInput == MouseInputMode.RequiresButtonPress)
        {
            if (lockMouseToView)
            {
                Cursor.lockState = (Input.GetKey(mouseMovementKey) ? CursorLockMode.Locked : CursorLockMode.None);
                Cursor.visible = Cursor.lockState != CursorLockMode.Locked;
            }
            else if (Input.GetKeyDown(mouseMovementKey))
            {
                oldPos = Input.mousePosition;
            }
        }
        else
        {
            Cursor.lockState = (lockMouseToView ? CursorLockMode.Locked : CursorLockMode.None);
            Cursor.visible = !lockMouseToView;
        }
        // Rotation runs before movement, so this frame's translation uses the new facing.
        UpdateRotation();

        if (Input.GetKey(sprint))
        {
            sprintMultiplier = playerSprintMultiplier;
        }
        else
        {
            sprintMultiplier = 1f;
        }

        UpdatePosition();
        UpdateControllers();
    }

    public virtual void UpdateControllers()
    {
        // controllerPosition is in camera space, so the default (0, -0.15, 0.3) puts the hand 0.15
        // below and 0.3 ahead of the camera; controllerRotation is applied on top of the camera's
        // rotation.
        rightHand.position = simulatorCamera.transform.TransformPoint(controllerPosition);
        rightHand.rotation = simulatorCamera.transform.rotation * Quaternion.Euler(controllerRotation);
    }

    protected virtual void UpdatePosition()
    {
        if (IsAcceptingPositionInput())
        {
            // For example, at 60 fps while sprinting: 0.0167 × 5 × 2 ≈ 0.167 units this frame.
            float distance = Time.deltaTime * playerMoveMultiplier * sprintMultiplier;

            // Forward wins over backward and left over right when both are held. The two axes add,
            // so a diagonal move covers √2 times the distance.
            if (Input.GetKey(moveForward))
            {
                transform.Translate(transform.forward * distance, Space.World);
            }
            else if (Input.GetKey(moveBackward))
            {
                transform.Translate(-transform.forward * distance, Space.World);
            }
            if (Input.GetKey(moveLeft))
            {
                transform.Translate(-transform.right * distance, Space.World);
            }
            else if (Input.GetKey(moveRight))
            {
                transform.Translate(transform.right * distance, Space.World);
            }
        }
    }

    protected virtual bool IsAcceptingPositionInput()
    {
        return moveWithoutMouseLock || lockMouseToView;
    }

    protected virtual void UpdateRotation()
    {
        // The delta is read even when it is not applied, so in unlocked mode oldPos keeps tracking
        // the cursor.
        Vector3 mouseDelta = GetMouseDelta();

        if (IsAcceptingMouseInput())
        {
            //Horizontal movement rotation of head
            Vector3 euler = transform.localRotation.eulerAngles;

            // Horizontal mouse movement yaws the whole rig; in locked mode, a Mouse X of 1 gives 1
            // × 5 × 0.5 = 2.5 degrees.
            euler.y += (mouseDelta * playerRotationMultiplier).x;

            transform.localRotation = Quaternion.Euler(euler);

            //Vertical movement rotation of head
            euler = head.rotation.eulerAngles;

            // eulerAngles reports 0 to 360, so values above 180 are shifted to a signed pitch, for
            // example 350 becomes -10.
            if (euler.x > 180)
            {
                euler.x -= 360;
            }

            // Pitch changes only while it is inside ±80 and is then clamped to ±79, so the head
            // cannot pass vertical; the sign flip makes moving the mouse up look up.
            if (euler.x < 80 && euler.x > -80)
            {
                euler.x += (mouseDelta * playerRotationMultiplier).y * -1;
                euler.x = Mathf.Clamp(euler.x, -79, 79);

                head.rotation = Quaternion.Euler(euler);
            }
        }
    }

    protected virtual bool IsAcceptingMouseInput()
    {
        // Requires input not paused, locking on, the cursor hidden and locked, and either Always
        // mode or the movement key held.
        return acceptingInput && lockMouseToView && !Cursor.visible && Cursor.lockState == CursorLockMode.Locked && (mouseMovementInput == MouseInputMode.Always || Input.GetKey(mouseMovementKey));
    }

    protected virtual Vector3 GetMouseDelta()
    {
        // Locked mode uses the axes scaled by lockedCursorMultiplier; unlocked mode uses the pixel
        // difference since the last call and then stores the current position.
        if (Cursor.lockState == CursorLockMode.Locked)
        {
            return new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * lockedCursorMultiplier;
        }

        Vector3 delta = Input.mousePosition - oldPos;

        oldPos = Input.mousePosition;

        return delta;
    }
}
