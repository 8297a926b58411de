using BeamNetworking;
using UnityEngine;

/// <summary>
/// Allows access to the BeamView by gameObjects that are not networked views, but need information about them.
/// </summary>
public class BeamViewReference : MonoBehaviour
{
    /// <summary>
    /// Assigned by hand; no lookup happens here.
    /// </summary>
    public BeamView beamView;
}
