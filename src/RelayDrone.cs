/*
 * Drone whose camera renders into a RenderTexture that UI viewers subscribe to; the camera runs
 * only while at least one viewer is subscribed. TakeControl and ReleaseControl toggle the
 * controlling flag, hand control to the attached controllers and raise ControlTaken or
 * ControlReleased for listeners. On Awake each drone picks a hue from how many drones exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RelayDrone : MonoBehaviour
{
    public List<RelayDroneController> controllers = new List<RelayDroneController>();

    public bool controlling;

    [Header("Drone Objects")]
    public GameObject droneColorIndicator;
    public GameObject droneControllingIndicator;

    [Header("Screen Objects")]
    [SerializeField]
    private RenderTexture renderTexture;
    public Camera viewCamera;
    public Image onScreenColorIndicator;
    public Image onScreenControllingIndicator;
    public System.Action ControlTaken;
    public System.Action ControlReleased;
    /// <summary>
    /// Behaviours currently showing the view; the list's count switches the camera on and off.
    /// </summary>
    private List<Behaviour> viewing = new List<Behaviour>();

    private Color droneColor = Color.white;
    public Color DroneColor
    {
        get
        {
            return droneColor;
        }
        set
        {
            droneColor = value;
            ColorSetter.SetColorRecursive(droneColorIndicator, droneColor, null, true);
            onScreenColorIndicator.color = droneColor;
        }
    }

    private void Awake()
    {
        if (renderTexture == null)
        {
            // Built only when none is assigned: 3840x2160 with a 24-bit depth buffer.
            renderTexture = new RenderTexture(3840, 2160, 24);
            renderTexture.Create();
        }
        viewCamera.targetTexture = renderTexture;
        SetColor();
    }

    private void OnDestroy()
    {
        viewing.Clear();
        if (renderTexture != null)
        {
            renderTexture.Release();
        }
    }

    public virtual void TakeControl()
    {
        if (!controlling)
        {

            ColorSetter.SetColorRecursive(droneControllingIndicator, Color.red, null, false);
            onScreenControllingIndicator.gameObject.SetActive(true);
            // Only enabled controllers take control, while ReleaseControl below reaches all of
            // them.
            foreach (RelayDroneController controller in controllers)
            {
                if (controller.enabled)
                {
                    controller.TakeControl();
                }
            }
            // The flag and the event come after the controllers, so listeners run with every
            // enabled controller already in control.
            controlling = true;
            if (ControlTaken != null)
            {
                ControlTaken();
            }
        }
    }

    public virtual void ReleaseControl()
    {
        if (controlling)
        {
            // Cleared first, so a controller whose OnDisable calls ReleaseControl during this loop
            // finds controlling false and returns at once.
            controlling = false;
            ColorSetter.SetColorRecursive(droneControllingIndicator, Color.white, null, false);
            onScreenControllingIndicator.gameObject.SetActive(false);
            foreach (RelayDroneController controller in controllers)
            {
                controller.ReleaseControl();
            }
            if (ControlReleased != null)
            {
                ControlReleased();
            }
        }
    }

    public virtual RenderTexture SubscribeToDroneView(Behaviour givenBehaviour)
    {
        if (!viewing.Contains(givenBehaviour))
        {
            // The first viewer turns the camera on. Repeated subscribes change nothing but still
            // receive the texture.
            if (viewing.Count == 0)
            {
                viewCamera.gameObject.SetActive(true);
            }
            viewing.Add(givenBehaviour); 
        }
        return renderTexture;
    }

    public virtual void UnsubscribeToDroneView(Behaviour givenBehaviour)
    {
        // Removing a behaviour that is not in the list changes nothing; the last removal turns the
        // camera off.
        if (viewing.Remove(givenBehaviour))
        {
            if (viewing.Count == 0)
            {
                viewCamera.gameObject.SetActive(false);
            }
        }
    }

    private void SetColor()
    {
        int numberOfExistingDrones = SharedMethods.FindEvenInactiveComponents<RelayDrone>(false).Length;
        // The hue steps 0.15 per existing drone and wraps: 1 drone gives 0.85, 3 give 0.55 and 7
        // give 0.95.
        float colorval = 1f - ((numberOfExistingDrones * 0.15f) % 1f);
        DroneColor = Color.HSVToRGB(colorval, 1f, 1f);
    }
}
