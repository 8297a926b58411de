using UnityEngine;

public class RelayPlayerPage : MonoBehaviour
{
    /// <summary>
    /// Whether the player menu may be opened; off while a drone is flown.
    /// </summary>
    public static bool toggleable = true;
}
