using UnityEngine;

/// <summary>
/// A measuring tool between two endpoint markers.
/// </summary>
public class MeasurementTool : MonoBehaviour
{
    public CollisionDetector[] endpoints = new CollisionDetector[2];
}
