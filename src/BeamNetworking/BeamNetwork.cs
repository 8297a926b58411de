using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeamNetworking {
    // The session. Only the local one exists: offline mode connects at once and CreateRoom makes a
    // room holding the local player alone, so calls meant for the others reach nobody.
    public static class BeamNetwork {
        private static bool offlineMode;
        private static int lastViewID;
        private static readonly List<object> callbackTargets = new List<object>();
        private static readonly Dictionary<int, BeamView> views = new Dictionary<int, BeamView>();
        internal static bool instantiating;

        // Raised for every RPC made in a room; target is the RpcTarget or the Player it was sent to.
        public static event Action<BeamView, string, object, object[]> RpcSent;

        public static Player LocalPlayer { get; private set; } = new Player(-1);
        public static Room CurrentRoom { get; private set; }
        public static bool IsConnected => offlineMode;
        public static bool InRoom => CurrentRoom != null;
        public static Player MasterClient => CurrentRoom?.masterClient;
        public static bool IsMasterClient => offlineMode || MasterClient == LocalPlayer;
        public static double Time => UnityEngine.Time.timeAsDouble;

        public static bool OfflineMode {
            get => offlineMode;
            set {
                if (value == offlineMode) return;
                if (!value) {
                    Leave();
                    return;
                }
                offlineMode = true;
                Callback<MonoBehaviourBeamCallbacks>(target => target.OnConnectedToMaster());
            }
        }

        public static bool CreateRoom(string roomName, object roomOptions, object typedLobby) {
            if (!offlineMode || InRoom) {
                Debug.LogError("CreateRoom needs offline mode and no current room.");
                return false;
            }
            LocalPlayer.ActorNumber = 1;
            CurrentRoom = new Room(roomName, LocalPlayer);
            Callback<MonoBehaviourBeamCallbacks>(target => target.OnJoinedRoom());
            return true;
        }

        // Leaves the room and forgets everything: callback targets, views, view ids, RpcSent handlers.
        public static void Disconnect() {
            Leave();
            callbackTargets.Clear();
            views.Clear();
            lastViewID = 0;
            RpcSent = null;
        }

        private static void Leave() {
            offlineMode = false;
            CurrentRoom = null;
            LocalPlayer = new Player(-1);
        }

        // Every BeamView of the copy gets a new view id and the local player as owner.
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) {
            var prefab = Resources.Load<GameObject>(prefabName);
            if (!InRoom || prefab == null) {
                Debug.LogError("BeamNetwork.Instantiate(" + prefabName + ") failed: " + (InRoom ? "no such prefab in Resources." : "not in a room."));
                return null;
            }
            GameObject copy;
            instantiating = true;
            try {
                copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
            } finally {
                instantiating = false;
            }
            // Views on inactive children have not woken yet.
            foreach (var view in copy.GetComponentsInChildren<BeamView>(true)) view.owner = LocalPlayer;
            return copy;
        }

        // Destroys the object and drops the buffered RPCs of its views.
        public static void Destroy(GameObject gameObject) {
            if (InRoom) {
                foreach (var view in gameObject.GetComponentsInChildren<BeamView>(true))
                    CurrentRoom.bufferedRpcs.RemoveAll(rpc => rpc.ViewID == view.ViewID);
            }
            UnityEngine.Object.Destroy(gameObject);
        }

        public static void AddCallbackTarget(object target) {
            if (!callbackTargets.Contains(target)) callbackTargets.Add(target);
        }

        public static void RemoveCallbackTarget(object target) {
            callbackTargets.Remove(target);
        }

        public static BeamView GetView(int viewID) {
            return views.TryGetValue(viewID, out var view) ? view : null;
        }

        internal static int Register(BeamView view) {
            views[++lastViewID] = view;
            return lastViewID;
        }

        internal static void Unregister(BeamView view) {
            if (views.TryGetValue(view.ViewID, out var registered) && ReferenceEquals(registered, view)) views.Remove(view.ViewID);
        }

        internal static void Callback<T>(Action<T> call) {
            foreach (var target in callbackTargets.ToArray()) {
                // Skips targets removed by an earlier call; one failing target does not stop the rest.
                if (!(target is T typed) || !callbackTargets.Contains(target)) continue;
                try {
                    call(typed);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        internal static void OnRpcSent(BeamView view, string methodName, object target, object[] parameters) {
            RpcSent?.Invoke(view, methodName, target, parameters);
        }
    }
}
