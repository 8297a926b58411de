/*
 * Networks a grabbable TransformableObject. A local grab elects the grabbing client: it takes
 * ownership of the object's view and tells the other clients through an RPC, which they replay as
 * a forced select or unselect on the same controller. While ownership is still moving,
 * SuspendTracking switches state synchronization off, and a coroutine turns it back on once every
 * queued resume condition has returned true. The selection colour follows the shirt colour of the
 * grabbing controller's owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;

public class NetworkTransformableObject : TransformableObject, IOnBeamViewOwnerChange, IBeamViewCallback, IBeamOwnershipCallbacks
{
    public bool debugging;

    protected int pauses;
    /// <summary>
    /// Pending resume conditions; synchronization stays off while any remain.
    /// </summary>
    protected List<System.Func<bool>> resumeConditions = new List<System.Func<bool>>();
    /// <summary>
    /// Handle of the running WaitToResumeTracking, or null when none runs, so a second suspend does
    /// not start another.
    /// </summary>
    protected Coroutine trackingCoroutine;

    protected BeamView beamView;

    protected override void Awake()
    {
        base.Awake();
        if (beamView == null)
        {
            beamView = GetComponent<BeamView>();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribing to ownership changes
        beamView.AddCallbackTarget(this);
        BeamNetwork.AddCallbackTarget(this);
        // A pause that a disable cut short waits again.
        if (resumeConditions.Count > 0)
        {
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(resumeConditions[0]));
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Unsubscribing from ownership changes
        beamView.RemoveCallbackTarget(this);
        BeamNetwork.RemoveCallbackTarget(this);
    }

    public void OnOwnershipRequest(BeamView targetView, Player requestingPlayer)
    {
        if (targetView == beamView && requestingPlayer != null && debugging)
        {
            Debug.Log(interactableObject.name + " - Ownership Requested", this);
        }
    }

    public void OnOwnershipTransfered(BeamView targetView, Player previousOwner)
    {
        
    }

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
        if (debugging)
        {
            Debug.Log(name + " - Ownership Changed", this);
        }
    }

    protected override void PrimaryControllerSelect(GameObject currentSelectingGameObject)
    {
        BeamView controllerParentView = NetworkUtilities.GetBeamView(currentSelectingGameObject);
        // Electing whoever grabbed this first
        if (controllerParentView.IsMine)
        {
            base.PrimaryControllerSelect(currentSelectingGameObject);
            // Synchronization is switched off before the ownership request and resumes once
            // beamView.IsMine reports true, so the view does not synchronize until the transfer to
            // this client has completed.
            if (!beamView.IsMine)
            {
                // preventing lags
                SuspendTracking(() => beamView.IsMine);
                // stealing ownership
                beamView.TransferOwnership(BeamNetwork.LocalPlayer);
            }
            // sending rpc that we've grabbed
            SendActionRPC("Grabbed", controllerParentView.ViewID.ToString(), true);
        }
    }

    public override void SetSelectedColor()
    {
        // Only the first transforming controller counts. Example: a red shirt with a selectedColor
        // alpha of 0.4 gives red at alpha 0.4.
        Color selectedcol = ((float[])NetworkUtilities.GetBeamView(transformingControllers[0]).Owner.CustomProperties[RelayNetworkPlayer.tshirtColorKey]).ToColor();
        selectedcol.a = selectedColor.a;
        selectedColor = selectedcol;
        // now do regular thing
        base.SetSelectedColor();
    }

    #region RPCs

    public override void Unselected(InteractTransform previousSelectingObject)
    {
        base.Unselected(previousSelectingObject);
        if (previousSelectingObject == null)
        {
            return;
        }
        BeamView previousSelectingView = NetworkUtilities.GetBeamView(previousSelectingObject.gameObject);
        if (previousSelectingView.IsMine)
        {
            // sending rpc that we dropped
            SendActionRPC("Dropped", previousSelectingView.ViewID.ToString(), true);
        }
    }

    protected virtual void SendActionRPC(string action, string ID, bool local)
    {
        // The name built here must match a [BeamRPC] method below; for example "Grabbed" becomes
        // RPC_IO_Grabbed.
        string rpcFunctionName = "RPC_IO_" + action;
        if (debugging)
        {
            Debug.Log(name + " - Sending " + rpcFunctionName + " ID: " + ID, interactableObject);
        }
        // Sent only to the other clients and not buffered, so a client that joins later does not
        // replay past grabs or drops.
        beamView.RPC(rpcFunctionName, RpcTarget.Others, ID, local);
    }

    [BeamRPC]
    private void RPC_IO_Grabbed(string controllerID, bool local)
    {
        // The controller is found by the view ID string that SendActionRPC sent.
        BeamView controllerView = NetworkUtilities.FindPV(controllerID);
        // have to check incase the object disappeared before this was sent
        if (controllerView != null && !controllerView.IsMine)
        {
            if (debugging)
            {
                Debug.Log(name + " - Received: Grabbed by " + controllerView.name, interactableObject);
            }
            // ForceSelect on this client's copy of the grabbing controller repeats the sender's
            // grab here.
            InteractTransform interactedSelectTransform = controllerView.GetComponentInChildren<InteractTransform>();
            // assign who's grabbing it from the controller
            interactedSelectTransform.ForceSelect(interactableObject.gameObject);
        }
    }

    [BeamRPC]
    private void RPC_IO_Dropped(string controllerID, bool local)
    {
        BeamView controllerView = NetworkUtilities.FindPV(controllerID);
        // have to check incase the object disappeared before this was sent
        if (controllerView != null && !controllerView.IsMine)
        {
            if (debugging)
            {
                Debug.Log(name + " - Received: Dropped by " + controllerView.name, interactableObject);
            }
            InteractTransform interactedSelectTransform = controllerView.GetComponentInChildren<InteractTransform>();
            // release the references
            interactedSelectTransform.ForceUnselect();
        }
    }

    #endregion

    /// <summary>
    /// Each call queues its condition, and only a call made while no coroutine runs starts one;
    /// later conditions join the same wait.
    /// </summary>
    public virtual void SuspendTracking(System.Func<bool> ResumeCondition)
    {
        resumeConditions.Add(ResumeCondition);
        if (trackingCoroutine == null)
        {
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(ResumeCondition));
        }
    }

    /// <summary>
    /// The loop below tests every condition in resumeConditions each frame, so the pause lasts
    /// until the last of them passes.
    /// </summary>
    protected IEnumerator WaitToResumeTracking(System.Func<bool> ResumeCondition)
    {
        if (debugging)
        {
            Debug.Log(interactableObject.name + " - Pause Tracking", this);
        }
        beamView.Synchronization = ViewSynchronization.Off;

        while(resumeConditions.Count > 0)
        {
            // Passing conditions are removed each frame. Because a yield follows every check,
            // synchronization resumes on the frame after the last condition passes.
            resumeConditions.RemoveAll(r => r());
            yield return null;
        }

        if (debugging)
        {
            Debug.Log(interactableObject.name + " - Resume Tracking", this);
        }
        // Resumes with UnreliableOnChange, whatever mode the view had before the pause.
        beamView.Synchronization = ViewSynchronization.UnreliableOnChange;
        // Cleared so that the next SuspendTracking starts a new coroutine.
        trackingCoroutine = null;
    }
}
