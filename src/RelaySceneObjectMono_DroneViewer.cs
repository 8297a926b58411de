/*
 * Extends reading so the child DroneViewer is initialized with the RelayDrone of the scene object
 * named by droneID.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class RelaySceneObjectMono_DroneViewer : RelaySceneObjectMono
{
    DroneViewer _droneViewer = null;
    public DroneViewer droneViewer
    {
        get
        {
            if (_droneViewer == null)
            {
                _droneViewer = GetComponentInChildren<DroneViewer>();
            }
            return _droneViewer;
        }
    }

    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();

        RelaySceneObject_DroneViewer sceneObject = this.GetSceneObject<RelaySceneObject_DroneViewer>();
        // Looked up once per read; if the drone's Mono is not in the scene yet, the viewer stays
        // uninitialized.
        RelaySceneObjectMono droneMono = RelaySceneManager.instance.currentScene.
            GetSceneObjectMono(sceneObject.droneID);
        if (droneMono != null)
        {
            droneViewer.Initialize(droneMono.GetComponent<RelayDrone>());
        }
    }
}
