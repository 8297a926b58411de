/*
 * A room holds its name, a player table keyed by actor number, the creator as fixed master client,
 * and custom properties merged by SetCustomProperties. It also keeps the buffered RPCs that
 * BeamView.RPC appends and BeamNetwork.Destroy prunes by view id.
 */
using System.Collections;
using System.Collections.Generic;

namespace BeamNetworking {
    public class Room {
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        internal readonly Player masterClient;
        /// <summary>
        /// Only RPCs with a buffered target add entries here; Destroy removes those matching a
        /// destroyed view's id.
        /// </summary>
        internal readonly List<BufferedRpc> bufferedRpcs = new List<BufferedRpc>();

        public string Name { get; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        // Calls made with AllBuffered or OthersBuffered, kept for players who join later.
        public IReadOnlyList<BufferedRpc> BufferedRpcs => bufferedRpcs;

        internal Room(string name, Player creator) {
            Name = name;
            // The key is the creator's actor number, so CreateRoom sets it to 1 first; the creator
            // is the only player ever added.
            players[creator.ActorNumber] = creator;
            masterClient = creator;
        }

        public Player GetPlayer(int actorNumber) {
            // Unknown numbers give null, e.g. GetPlayer(2) in a local room.
            return players.TryGetValue(actorNumber, out var player) ? player : null;
        }

        // Merges the keys, then tells the callback targets what changed.
        public void SetCustomProperties(Hashtable propertiesToSet) {
            foreach (DictionaryEntry entry in propertiesToSet) CustomProperties[entry.Key] = entry.Value;
            BeamNetwork.Callback<MonoBehaviourBeamCallbacks>(target => target.OnRoomPropertiesUpdate(propertiesToSet));
        }
    }
}
