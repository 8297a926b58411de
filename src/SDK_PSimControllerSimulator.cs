using UnityEngine;

/// <summary>
/// On each simulated hand: whether the keyboard currently drives this hand's controller buttons.
/// </summary>
public class SDK_PSimControllerSimulator : MonoBehaviour
{
    public bool selected;
}
