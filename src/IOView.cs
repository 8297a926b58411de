/*
 * Keeps a VRTK interactable object consistent between players over Beam. Local grab, drop, snap
 * and unsnap events are sent to the others as RPC_IO_ calls, and each receiver replays them with
 * force-grab or force-snap calls on its own copy of the controller or drop zone. Grabbing with a
 * local controller takes ownership, and view synchronization stays off until every queued resume
 * condition holds. The owner restores the Rigidbody's original kinematic flag, while every other
 * player keeps the object kinematic. A non-owner's local snap that the owner never confirms is
 * undone after confirmSnapWaitTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BeamNetworking;
using UnityEngine;
using VRTK;

public class IOView : MonoBehaviourBeam, IOnBeamViewOwnerChange, IBeamViewCallback, IBeamOwnershipCallbacks
{
    /// <summary>
    /// Seconds of network time a non-owner waits for a snap RPC before undoing a snap that happened
    /// only locally.
    /// </summary>
    public float confirmSnapWaitTime = 0.5f;

    [HideInInspector]
    public VRTK_InteractableObject interactableObject;

    public bool debugging = false;
    /// <summary>
    /// The kinematic flag the Rigidbody had in Awake, or false with no Rigidbody. It is restored
    /// whenever the local player owns the view.
    /// </summary>
    protected bool wasKinematic = false;
    protected int pauses = 0;
    /// <summary>
    /// Non-null while a WaitToResumeTracking run is active, which keeps SuspendTracking from
    /// starting a second one.
    /// </summary>
    protected Coroutine trackingCoroutine = null;
    /// <summary>
    /// The drop zone the owner last reported through RPC_IO_Snapped. It is null before any snap and
    /// after RPC_IO_Unsnapped.
    /// </summary>
    protected VRTK_SnapDropZone networkDropZone = null;
    protected Coroutine unsnapCoroutine = null;

    /// <summary>
    /// Pending resume checks; tracking stays paused until each one has returned true.
    /// </summary>
    protected List<Func<bool>> resumeConditions = new List<Func<bool>>();

    /// <summary>
    /// Awake runs before OnEnable and Start, so the interactable and the kinematic flag are ready
    /// when listeners and ownership checks use them.
    /// </summary>
    public virtual void Awake() {
        if(interactableObject == null) {
            interactableObject = GetComponent<VRTK_InteractableObject>();
        }

        Rigidbody r = interactableObject.GetComponent<Rigidbody>();
        if (r != null) {
            wasKinematic = r.isKinematic;
        }
    }

    public virtual void OnEnable(){
        beamView.AddCallbackTarget(this);
        BeamNetwork.AddCallbackTarget(this);
        beamView.OwnershipTransfer = OwnershipOption.Takeover;
        // OnDisable undoes these subscriptions, so each enable adds exactly one set of handlers.
        ListenToInteractableObject(true);
        // A pause that a disable cut short waits again.
        if (resumeConditions.Count > 0)
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(resumeConditions[0]));
    }

    private void Start() {
        // Only the owner restores the original setting; every other player starts with the object
        // kinematic.
        if(beamView.IsMine) SetKinematic(wasKinematic);
        else SetKinematic(true);
    }

    /// <summary>
    /// Mirrors OnEnable so that no handlers stay subscribed while the component is disabled.
    /// </summary>
    public virtual void OnDisable() {
        ListenToInteractableObject(false);
        beamView.RemoveCallbackTarget(this);
        BeamNetwork.RemoveCallbackTarget(this);
    }

    #region IBeamOwnershipCallbacks implementation
    public void OnOwnershipRequest(BeamView targetView, Player requestingPlayer) {
        // The request is only acted on when it concerns this object's own view.
        if (targetView == beamView) {
            if(requestingPlayer != null) {
                if (debugging) {
                    Debug.Log(interactableObject.name + " - Ownership Requested", this);
                }
                // Sync stays off until the requesting player actually becomes the owner.
                SuspendTracking(() => targetView.Owner == requestingPlayer);
            }
        }
    }

    public void OnOwnershipTransfered(BeamView targetView, Player previousOwner) {
    }

    #endregion

    #region IOnBeamViewOwnerChange implementation
    public void OnOwnerChange(Player newOwner, Player previousOwner) {
        if (debugging) {
            Debug.Log(name + " - Ownership Changed", this);
        }
        // A null new owner leaves the kinematic state unchanged.
        if (newOwner != null) {
            if (newOwner.ActorNumber == BeamNetwork.LocalPlayer.ActorNumber) {
                SetKinematic(wasKinematic);
            }
            else {
                SetKinematic(true);
            }
        }
    }
    #endregion

    protected virtual void SetKinematic(bool kinematic) {
        if (debugging) {
            Debug.Log(interactableObject.name + " - SetKinematic(" + kinematic + ")", this);
        }
        
        // While the object is grabbed or snapped, only the kinematic value in the interactable's
        // stored previous state is overwritten. The stored parent and SDK flag are kept, so the
        // change is carried in that state rather than applied directly.
        if(interactableObject.IsGrabbed() || interactableObject.IsInSnapDropZone()) {
            if (debugging) {
                Debug.Log(interactableObject.name + " - Overriding Previous State", this);
            }
            Transform prevParent;
            bool usedSDK;
            bool prevKinematic;
            interactableObject.GetPreviousState(out prevParent, out prevKinematic, out usedSDK);
            interactableObject.OverridePreviousState(prevParent, kinematic, usedSDK);
        }
        else {
            if (debugging) {
                Debug.Log(interactableObject.name + " - Setting Kinematic", this);
            }
            interactableObject.isKinematic = kinematic;
        }
    }

    protected virtual void ListenToInteractableObject(bool listen) {
        // With no interactable, nothing is subscribed or unsubscribed.
        if (interactableObject != null) {
            if (listen) {
                interactableObject.InteractableObjectGrabbed += ObjectGrabbed;
                interactableObject.InteractableObjectUngrabbed += ObjectDropped;
                interactableObject.InteractableObjectSnappedToDropZone += ObjectSnapped;
                interactableObject.InteractableObjectUnsnappedFromDropZone += ObjectUnsnapped;
            }
            else {
                interactableObject.InteractableObjectGrabbed -= ObjectGrabbed;
                interactableObject.InteractableObjectUngrabbed -= ObjectDropped;
                interactableObject.InteractableObjectSnappedToDropZone -= ObjectSnapped;
                interactableObject.InteractableObjectUnsnappedFromDropZone -= ObjectUnsnapped;
            }
        }
    }

    protected virtual void ObjectGrabbed(object sender, InteractableObjectEventArgs e) {
        if (debugging) {
            Debug.Log(name + " - Object Grabbed", interactableObject);
        }
        // The interacting object is the controller. Only the player whose controller view is local
        // reacts, so each grab is sent once.
        BeamView view = NetworkUtilities.GetBeamView(e.interactingObject);
        if (view.IsMine) {
            if(!beamView.IsMine) {
                // Sync pauses before the transfer is requested, so nothing is sent for this view
                // until it has become local.
                SuspendTracking(() => beamView.IsMine);
                beamView.TransferOwnership(BeamNetwork.LocalPlayer);
            }
            // The controller's view ID lets each receiver find its own copy of the grabbing
            // controller.
            SendActionRPC("Grabbed", view.ViewID.ToString(), true);
        }
    }

    protected virtual void ObjectDropped(object sender, InteractableObjectEventArgs e) {
        if (debugging) {
            Debug.Log(name + " - Object Dropped", interactableObject);
        }
        BeamView view = NetworkUtilities.GetBeamView(e.interactingObject);
        if (view.IsMine) {
            SendActionRPC("Dropped", view.ViewID.ToString(), true);
        }
    }

    protected virtual void ObjectSnapped(object sender, InteractableObjectEventArgs e) {
        VRTK_SnapDropZone snapZone = e.interactingObject.GetComponent<VRTK_SnapDropZone>();
        if (debugging) {
            Debug.Log(name + " - Object Snapped", interactableObject);
        }
        // The owner reports the zone by its network ID.
        if (beamView.IsMine) {
            string ID = NetworkUtilities.GetID(snapZone.gameObject);
            SendActionRPC("Snapped", ID, beamView.IsMine);
        }
        else {
            // A snap into the zone the owner already reported, such as one forced by
            // RPC_IO_Snapped, needs nothing further.
            if (snapZone != networkDropZone) {
                // With no reported zone, the snap is provisional: the timer undoes it unless
                // RPC_IO_Snapped arrives first.
                if (networkDropZone == null) {
                    //unsnap
                    if (unsnapCoroutine != null) StopCoroutine(unsnapCoroutine);
                    unsnapCoroutine = StartCoroutine(WaitForSnapConfirmation());
                }
                else {
                    // The object is in the wrong zone, so it leaves that zone and is forced into
                    // the one the owner reported.
                    Unsnap(snapZone);
                    networkDropZone.ForceSnap(interactableObject.gameObject);
                }
            }
        }
    }

    protected virtual void ObjectUnsnapped(object sender, InteractableObjectEventArgs e) {
        if (debugging) {
            Debug.Log(name + " - Object Unsnapped", interactableObject);
        }
        if (beamView.IsMine) {
            string ID = NetworkUtilities.GetID(e.interactingObject.GetComponent<VRTK_SnapDropZone>().gameObject);
            SendActionRPC("Unsnapped", ID, beamView.IsMine);
        }
    }

    protected virtual void SendActionRPC(string action, string ID, bool local) {
        // For example, the action Grabbed calls RPC_IO_Grabbed; the built name must match a
        // BeamRPC method below.
        string RPCTitle = "RPC_IO_" + action;
        if (debugging) {
            Debug.Log(name + " - Sending " + RPCTitle + " ID: " + ID, interactableObject);
        }
        // Sent to the others only, since the sender has already performed the action locally.
        beamView.RPC(RPCTitle, RpcTarget.Others, ID, local);
    }

    [BeamRPC] private void RPC_IO_Grabbed(string controllerID, bool local) {
        BeamView view = NetworkUtilities.FindPV(controllerID);
        // Ignored when the controller is unknown or belongs to this player, whose grab already
        // happened for real.
        if (view != null && !view.IsMine) {
            if (debugging) {
                Debug.Log(name + " - Received: Grabbed by " + view.name, interactableObject);
            }
            view.GetComponentInChildren<InteractForceGrab>().ForceGrab(interactableObject);
        }
    }

    [BeamRPC] private void RPC_IO_Dropped(string controllerID, bool local) {
        BeamView view = NetworkUtilities.FindPV(controllerID);
        if (view != null && !view.IsMine) {
            if (debugging) {
                Debug.Log(name + " - Received: Dropped by " + view.name, interactableObject);
            }
            // Both the force grab and the controller's own grab are ended.
            view.GetComponentInChildren<InteractForceGrab>().StopForceGrab(interactableObject);
            view.GetComponentInChildren<VRTK_InteractGrab>().ForceRelease(false);
        }
    }

    [BeamRPC] private void RPC_IO_Snapped(string ID, bool local) {
        if (!beamView.IsMine) {
            // A confirmed snap cancels any pending undo from WaitForSnapConfirmation.
            if (unsnapCoroutine != null) {
                StopCoroutine(unsnapCoroutine);
                unsnapCoroutine = null;
            }
            networkDropZone = NetworkUtilities.GetObjectFromID(ID).GetComponent<VRTK_SnapDropZone>();
            if (debugging) {
                Debug.Log(name + " - Received: Snapped to " + networkDropZone.name, networkDropZone);
            }
            if (interactableObject.IsInSnapDropZone()) {
                VRTK_SnapDropZone localDropZone = interactableObject.GetStoredSnapDropZone();
                // If this copy sits in another zone, it is taken out first so that ForceSnap moves
                // it into the reported zone.
                if (localDropZone != null && localDropZone != networkDropZone) {
                    Unsnap(localDropZone);
                }
            }
            networkDropZone.ForceSnap(gameObject);
        }
    }

    [BeamRPC] private void RPC_IO_Unsnapped(string ID, bool local) {
        if (!beamView.IsMine) {
            VRTK_SnapDropZone localDropZone;
            localDropZone = NetworkUtilities.GetObjectFromID(ID).GetComponent<VRTK_SnapDropZone>();
            if (debugging) {
                Debug.Log(name + " - Received: Unsnapped from " + localDropZone.name, interactableObject);
            }
            // The unsnap acts on the zone this copy is stored in, which may differ from the one
            // named by ID.
            if (interactableObject.IsInSnapDropZone()) {
                localDropZone = interactableObject.GetStoredSnapDropZone();
                if (localDropZone != null) {
                    Unsnap(localDropZone);
                }
            }
            // Clearing the zone makes later local snaps on this non-owner provisional again.
            networkDropZone = null;
        }
    }

    /// <summary>
    /// Conditions queue while a wait is running, and the running coroutine checks the whole list.
    /// For example, two queued requests resume sync only after both are true.
    /// </summary>
    public virtual void SuspendTracking(Func<bool> ResumeCondition) {
        resumeConditions.Add(ResumeCondition);
        if(trackingCoroutine == null)
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(ResumeCondition));
    }
    protected IEnumerator WaitToResumeTracking(Func<bool> ResumeCondition) {
        
        if (debugging) {
            Debug.Log(interactableObject.name + " - Pause Tracking", this);
        }
        beamView.Synchronization = ViewSynchronization.Off;
        while (resumeConditions.Count > 0) {
            // Each frame drops the conditions that are now true and then waits one frame.
            resumeConditions.RemoveAll((r) => r());
            yield return null;
        }
        if (debugging) {
            Debug.Log(interactableObject.name + " - Resume Tracking", this);
        }
        // Resumes with UnreliableOnChange, whatever mode the view had before the pause.
        beamView.Synchronization = ViewSynchronization.UnreliableOnChange;
        // Clearing this lets the next SuspendTracking start a fresh wait.
        trackingCoroutine = null;
    }

    protected IEnumerator WaitForSnapConfirmation() {
        if (debugging) {
            Debug.Log(interactableObject.name + " - Waiting for snap confirmation", this);
        }
        double startTime = BeamNetwork.Time;
        double waited = 0;
        // Measured on BeamNetwork.Time and checked once per frame, so with 0.5 the undo comes on
        // the first frame at least half a second after the snap.
        while (waited < confirmSnapWaitTime) {
            waited = BeamNetwork.Time - startTime;
            yield return null;
        }
        if (debugging) {
            Debug.Log(interactableObject.name + " - Snap not confirmed", this);
        }
        // Runs only if no snap RPC stopped this coroutine. An object that already left the zone
        // has nothing to undo.
        VRTK_SnapDropZone snapZone = interactableObject.GetStoredSnapDropZone();
        if (snapZone != null) Unsnap(snapZone);
    }

    // A SuperDropZone holds several objects, so only this one is taken out of it.
    private void Unsnap(VRTK_SnapDropZone zone) {
        SuperDropZone superDropZone = zone as SuperDropZone;
        if (superDropZone != null) superDropZone.ForceUnsnap(interactableObject);
        else zone.ForceUnsnap();
    }
}
