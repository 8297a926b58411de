/*
 * Shows a drone's camera image in a RawImage and registers the panel as a viewer of that drone
 * only while the panel is enabled, so the drone can turn its camera off once no panel shows it.
 * The panel destroys itself when its drone's scene object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;


public class DroneViewer : MonoBehaviour
{
    public RelayDrone drone;
    public RawImage rawImage;
    public GameObject droneColorObject;

    public void Initialize(RelayDrone drone)
    {
        this.drone = drone;
        // A second subscribe from OnEnable adds nothing, because RelayDrone ignores a viewer it
        // already holds, and the texture is returned either way.
        rawImage.texture = drone.SubscribeToDroneView(this);
    }

    private void OnEnable()
    {
        RelaySceneManager.instance.SceneObjectDestroyed += OnSceneObjectDestroyed;
        // Shown again, the panel views its drone again.
        if (drone != null) drone.SubscribeToDroneView(this);
    }

    private void OnDisable()
    {
        if (drone != null) drone.UnsubscribeToDroneView(this);
        RelaySceneManager.instance.SceneObjectDestroyed -= OnSceneObjectDestroyed;
    }

    public void OnCloseButtonPressed()
    {
        Destroy(gameObject);
    }
    protected virtual void OnSceneObjectDestroyed(RelaySceneObject sceneObject)
    {
        RelaySceneObject_Drone sceneDrone;
        if ((sceneDrone = sceneObject as RelaySceneObject_Drone) != null)
        {
            if(drone == null || (sceneDrone.Mono != null && sceneDrone.Mono.gameObject == drone.gameObject))
            {
                Destroy(gameObject);
            }
        }
    }
}
