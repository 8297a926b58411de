/*
 * Stores a single ControllerFocusHandler reference named receiver.
 */
using UnityEngine;

public class ControllerFocusPasser : MonoBehaviour
{
    public ControllerFocusHandler receiver;
}
