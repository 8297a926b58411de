using System;
using UnityEngine;

/// <summary>
/// Passes this object's trigger messages on to listeners elsewhere (CollisionDetector).
/// </summary>
public class CollisionTracker : MonoBehaviour
{
    public event EventHandler<CollisionTrackerEventArgs> TriggerEnter;
    public event EventHandler<CollisionTrackerEventArgs> TriggerExit;

    private void OnTriggerEnter(Collider other)
    {
        TriggerEnter?.Invoke(this, new CollisionTrackerEventArgs { collider = other });
    }

    private void OnTriggerExit(Collider other)
    {
        TriggerExit?.Invoke(this, new CollisionTrackerEventArgs { collider = other });
    }
}
