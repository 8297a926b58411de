/*
 * Base for drone input schemes. It tracks whether this controller holds the drone, and releases
 * the whole drone if the controller is disabled while controlling.
 */
using UnityEngine;
using UnityEngine.UI;
using VRTK;

public abstract class RelayDroneController : MonoBehaviour
{
    public RelayDrone drone;

    protected bool controlling;

    public virtual void TakeControl()
    { 
        controlling = true;
    }

    public virtual void ReleaseControl()
    {
        controlling = false;
    }

    protected virtual void OnDisable()
    {
        if (drone.controlling)
        {
            drone.ReleaseControl();
        }
    }
}
