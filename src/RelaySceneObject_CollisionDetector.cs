/*
 * Scene object for a collision detector that also stores its radius and the IDs of attached
 * objects. It checks them against the live detector for Dirty and carries them in Data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_CollisionDetector : RelaySceneObject
{
    public float radius = 0f;
    public List<string> attached = new List<string>();

    public RelaySceneObject_CollisionDetector(string name) : base(name)
    {
    }

    public override string GetPrefabPath()
    {
        return "RelaySceneCollisionDetector";
    }

    public override bool Dirty
    {
        get
        {
            if (base.Dirty) return true;
            CollisionDetector cd = Mono.GetComponentInChildren<CollisionDetector>();
            // Radius goes through SharedMethods.AlmostEquals with 0.01 as the tolerance argument.
            if (!SharedMethods.AlmostEquals(cd.Radius, radius, 0.01f)) return true;
            // Equal counts plus every live ID being stored means the two sets match, given no
            // repeated IDs.
            if (cd.attachedObjects.Count != attached.Count) return true;
            foreach (CollisionDetection2 detector in cd.attachedObjects)
            {
                if (!attached.Contains(detector.GetComponent<RelaySceneObjectMono>().sceneObject.ID)) return true;
            }
            return false;
        }
    }

    public override Hashtable Data {
        get
        {
            Hashtable data = base.Data;
            data["radius"] = radius;
            data["attached"] = attached.ToArray();
            return data;
        }
        // Replaces the list with a copy of the received array rather than filling the old one.
        set
        {
            base.Data = value;
            radius = (float)value["radius"];
            attached = new List<string>((string[])value["attached"]);
        }
    }
}
