using UnityEngine;

public class PausePage : MonoBehaviour
{
    /// <summary>
    /// Whether the pause menu may be opened; off while a drone is flown.
    /// </summary>
    public static bool toggleable = true;
}
