using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What remains of the old network manager: the held assemblies and the grab ray's layer masks.
/// </summary>
public class NetworkManager_OLD : MonoBehaviour
{
    public static NetworkManager_OLD instance;

    public List<GameObject> heldAssemblies = new List<GameObject>();
    public LayerMask layerMaskObjectGrabbingDefault = Physics.DefaultRaycastLayers;
    public LayerMask layerMaskGrabbedObject = Physics.DefaultRaycastLayers;

    private void Awake()
    {
        instance = this;
    }
}
