/*
 * Syncs a measurement tool's two endpoints. Reading places each endpoint from p0 or p1 and
 * re-attaches objects by ID. Writing copies the endpoint transforms and attached IDs back into the
 * scene object.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class RelaySceneObjectMono_MeasurementTool : RelaySceneObjectMono
{
    MeasurementTool measurementTool = null;
    /// <summary>
    /// Cached after the first child lookup.
    /// </summary>
    public MeasurementTool MeasurementTool
    {
        get
        {
            if(measurementTool == null)
            {
                measurementTool = GetComponentInChildren<MeasurementTool>();
            }
            return measurementTool;
        }
    }

    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();
        RelaySceneObject_MeasurementTool sceneObject = this.GetSceneObject<RelaySceneObject_MeasurementTool>();
        
        // An endpoint equal to STransform.zero counts as never saved, so it keeps its prefab pose
        // and its attachments are not restored either.
        if (!sceneObject.p0.Equals(STransform.zero))
        {
            sceneObject.p0.ApplyTo(this.MeasurementTool.endpoints[0].transform, true);
            foreach (string id in sceneObject.p0Attached)
            {
                // Attached IDs without a Mono in the current scene yet are skipped.
                RelaySceneObjectMono mono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(id);
                if (mono != null)
                {
                    MeasurementTool.endpoints[0].AddAttachedObject(mono.GetComponent<CollisionDetection2>());
                }
            }
        }

        // Same steps as for p0, on endpoint 1.
        if (!sceneObject.p1.Equals(STransform.zero))
        {
            sceneObject.p1.ApplyTo(this.MeasurementTool.endpoints[1].transform, true);
            foreach (string id in sceneObject.p1Attached)
            {
                RelaySceneObjectMono mono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(id);
                if (mono != null)
                {
                    MeasurementTool.endpoints[1].AddAttachedObject(mono.GetComponent<CollisionDetection2>());
                }
            }
        }
    }

    /// <summary>
    /// Writes both endpoints unconditionally and rebuilds each attachment list from scratch. Every
    /// attached detector must have a RelaySceneObjectMono on its GameObject.
    /// </summary>
    public override void WriteToSceneObject()
    {
        base.WriteToSceneObject();
        RelaySceneObject_MeasurementTool sceneObject = this.GetSceneObject<RelaySceneObject_MeasurementTool>();

        sceneObject.p0.CopyFrom(this.MeasurementTool.endpoints[0].transform, true);
        sceneObject.p0Attached.Clear();
        foreach (CollisionDetection2 detector in MeasurementTool.endpoints[0].attachedObjects)
        {
            sceneObject.p0Attached.AddListValue(detector.GetComponent<RelaySceneObjectMono>().sceneObject.ID);
        }

        sceneObject.p1.CopyFrom(this.MeasurementTool.endpoints[1].transform, true);
        sceneObject.p1Attached.Clear();
        foreach (CollisionDetection2 detector in MeasurementTool.endpoints[1].attachedObjects)
        {
            sceneObject.p1Attached.AddListValue(detector.GetComponent<RelaySceneObjectMono>().sceneObject.ID);
        }

    }
}
