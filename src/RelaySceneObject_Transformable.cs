/*
 * Transformable scene object with only the base fields; it differs from the base class just by its
 * prefab path.
 */
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_Transformable : RelaySceneObject
{
    public RelaySceneObject_Transformable(string name) : base(name)
    {
    }

    public override string GetPrefabPath()
    {
        return "RelayTransformableObject";
    }
}
