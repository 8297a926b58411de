using BeamNetworking;
using UnityEngine;

/// <summary>
/// Holds a local object within a networked prefab.
/// Since objects can't have a network component be the child of a non-network component, using this means you don't have to have a network component on the parent object.
/// </summary>
public class LocalObjectReference : MonoBehaviour {

    /// <summary>
    /// Assigned by hand in the prefab.
    /// </summary>
    public GameObject localObject;
}
