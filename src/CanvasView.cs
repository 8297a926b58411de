/*
 * Exposes a pointerBlocker reference on a networked view and ignores ownership changes.
 */
using UnityEngine;
using VRTK;
using BeamNetworking;

public class CanvasView : MonoBehaviourBeam, IOnBeamViewOwnerChange, IBeamViewCallback
{
    public GameObject pointerBlocker;

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
    }
}
