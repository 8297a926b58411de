/*
 * Carries the other collider of a trigger enter or exit from CollisionTracker.
 */
using System;
using UnityEngine;

public class CollisionTrackerEventArgs : EventArgs
{
    public Collider collider;
}
