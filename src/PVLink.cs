using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;

/// <summary>
/// Makes this object's view follow the owner of the views it is linked to (its parent scene
/// object's), so taking a parent also takes the objects under it.
/// </summary>
public class PVLink : MonoBehaviour, IOnBeamViewOwnerChange
{
    protected List<BeamView> linkedViews = new List<BeamView>();

    public virtual void AddLinkedObject(GameObject linkedObject)
    {
        BeamView linkedView = NetworkUtilities.GetBeamView(linkedObject);
        if (linkedView == null || linkedViews.Contains(linkedView)) return;
        linkedViews.Add(linkedView);
        linkedView.AddCallbackTarget(this);
        FollowOwner(linkedView.Owner);
    }

    public virtual void RemoveLinkedObject(GameObject linkedObject)
    {
        BeamView linkedView = NetworkUtilities.GetBeamView(linkedObject);
        if (linkedView != null && linkedViews.Remove(linkedView))
        {
            linkedView.RemoveCallbackTarget(this);
        }
    }

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
        FollowOwner(newOwner);
    }

    // The current owner of this view hands it over, as every client hears of the change.
    protected virtual void FollowOwner(Player owner)
    {
        BeamView view = GetComponent<BeamView>();
        if (view.IsMine && view.Owner != owner)
        {
            view.TransferOwnership(owner);
        }
    }

    protected virtual void OnDestroy()
    {
        foreach (BeamView linkedView in linkedViews)
        {
            if (linkedView != null) linkedView.RemoveCallbackTarget(this);
        }
    }
}
