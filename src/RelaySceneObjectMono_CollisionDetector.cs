/*
 * Adds the collision detector's radius and attached objects to the base sync. Reading applies them
 * to the child CollisionDetector, and writing copies them back as IDs.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class RelaySceneObjectMono_CollisionDetector : RelaySceneObjectMono
{
    CollisionDetector _collisionDetector = null;
    /// <summary>
    /// Cached on first use, and found among inactive children too.
    /// </summary>
    public CollisionDetector collisionDetector
    {
        get
        {
            if(_collisionDetector == null)
            {
                _collisionDetector = GetComponentInChildren<CollisionDetector>(true);
            }
            return _collisionDetector;
        }
    }

    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();
        RelaySceneObject_CollisionDetector sceneObject = this.GetSceneObject<RelaySceneObject_CollisionDetector>();
        // A stored radius of 0 means unset, so the prefab's radius stays.
        if (sceneObject.radius != 0)
        {
            collisionDetector.Radius = sceneObject.radius;
        }

        foreach (string id in sceneObject.attached)
        {
            // IDs whose scene object has no Mono yet are skipped during this read.
            RelaySceneObjectMono mono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(id);
            if (mono != null)
            {
                collisionDetector.AddAttachedObject(mono.GetComponent<CollisionDetection2>());
            }
        }
    }

    public override void WriteToSceneObject()
    {
        base.WriteToSceneObject();
        RelaySceneObject_CollisionDetector sceneObject = this.GetSceneObject<RelaySceneObject_CollisionDetector>();
        sceneObject.radius = collisionDetector.Radius;

        sceneObject.attached.Clear();
        foreach(CollisionDetection2 detector in collisionDetector.attachedObjects)
        {
            // Each attached detector must carry a RelaySceneObjectMono on the same GameObject.
            sceneObject.attached.AddListValue(detector.GetComponent<RelaySceneObjectMono>().sceneObject.ID);
        }
    }
}
