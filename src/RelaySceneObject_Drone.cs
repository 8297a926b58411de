/*
 * Drone scene object with only the base fields; it just names its prefab path.
 */
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_Drone: RelaySceneObject
{
    public RelaySceneObject_Drone(string name) : base(name)
    {
    }

    public override string GetPrefabPath()
    {
        return "RelaySceneDrone";
    }
}
