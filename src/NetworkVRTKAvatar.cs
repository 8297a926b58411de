using UnityEngine;

/// <summary>
/// Marks the avatar part of a networked player.
/// </summary>
public class NetworkVRTKAvatar : MonoBehaviour
{
}
