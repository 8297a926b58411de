using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BeamNetworking {
    // A networked object. Every view gets a new id when it wakes; a view made by
    // BeamNetwork.Instantiate is owned by the local player, a scene view by the master client.
    public class BeamView : MonoBehaviour {
        public OwnershipOption OwnershipTransfer;
        // No state is streamed in a local session: the setting is only kept.
        public ViewSynchronization Synchronization;

        private int viewID;
        internal Player owner;
        private readonly List<IBeamViewCallback> callbackTargets = new List<IBeamViewCallback>();

        public int ViewID => viewID;
        public Player Owner => owner ?? BeamNetwork.MasterClient;
        public bool IsMine => owner == null ? !BeamNetwork.InRoom || BeamNetwork.IsMasterClient : owner == BeamNetwork.LocalPlayer;

        private void Awake() {
            viewID = BeamNetwork.Register(this);
            if (BeamNetwork.instantiating) owner = BeamNetwork.LocalPlayer;
        }

        private void OnDestroy() {
            BeamNetwork.Unregister(this);
        }

        public void AddCallbackTarget(IBeamViewCallback target) {
            if (!callbackTargets.Contains(target)) callbackTargets.Add(target);
        }

        public void RemoveCallbackTarget(IBeamViewCallback target) {
            callbackTargets.Remove(target);
        }

        // Takeover views can be taken by anyone, others only handed over by their owner.
        public void TransferOwnership(Player newOwner) {
            if (owner == newOwner) return;
            if (OwnershipTransfer != OwnershipOption.Takeover && !IsMine) {
                Debug.LogWarning("Ownership of " + name + " can only be handed over by its owner.", this);
                return;
            }
            var previousOwner = Owner;
            BeamNetwork.Callback<IBeamOwnershipCallbacks>(target => target.OnOwnershipRequest(this, newOwner));
            owner = newOwner;
            foreach (var target in callbackTargets.ToArray()) {
                if (target is IOnBeamViewOwnerChange ownerChange) ownerChange.OnOwnerChange(newOwner, previousOwner);
            }
            BeamNetwork.Callback<IBeamOwnershipCallbacks>(target => target.OnOwnershipTransfered(this, previousOwner));
        }

        // Others reach every other player in the room: a local room has none.
        public void RPC(string methodName, RpcTarget target, params object[] parameters) {
            if (!Send(methodName, target, parameters)) return;
            if (target == RpcTarget.AllBuffered || target == RpcTarget.OthersBuffered)
                BeamNetwork.CurrentRoom.bufferedRpcs.Add(new BufferedRpc(viewID, methodName, target, parameters));
            if (target == RpcTarget.All || target == RpcTarget.AllBuffered) Execute(methodName, parameters);
        }

        public void RPC(string methodName, Player target, params object[] parameters) {
            if (Send(methodName, target, parameters) && target == BeamNetwork.LocalPlayer) Execute(methodName, parameters);
        }

        private bool Send(string methodName, object target, object[] parameters) {
            if (!BeamNetwork.InRoom) {
                Debug.LogWarning("RPC " + methodName + " not sent: not in a room.", this);
                return false;
            }
            BeamNetwork.OnRpcSent(this, methodName, target, parameters);
            return true;
        }

        // Calls the [BeamRPC] method of that name and arity on each component of this object.
        private void Execute(string methodName, object[] parameters) {
            bool found = false;
            foreach (var behaviour in GetComponents<MonoBehaviour>()) {
                for (var type = behaviour.GetType(); type != null; type = type.BaseType) {
                    var method = Array.Find(type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == methodName && m.IsDefined(typeof(BeamRPC), false) && m.GetParameters().Length == parameters.Length);
                    if (method == null) continue;
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, parameters, null);
                    found = true;
                    break;
                }
            }
            if (!found) Debug.LogError("No [BeamRPC] method " + methodName + " with " + parameters.Length + " parameters on " + name + ".", this);
        }
    }
}
