/*
 * A session player, identified by actor number, with a Hashtable of custom properties that
 * SetCustomProperties merges into.
 */
using System.Collections;

namespace BeamNetworking {
    public class Player {
        public int ActorNumber { get; internal set; }
        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>
        /// -1 marks a player outside any room; CreateRoom renumbers the local player to 1.
        /// </summary>
        internal Player(int actorNumber) {
            ActorNumber = actorNumber;
        }

        // Merges the keys, then tells the callback targets what changed.
        public void SetCustomProperties(Hashtable propertiesToSet) {
            foreach (DictionaryEntry entry in propertiesToSet) CustomProperties[entry.Key] = entry.Value;
            // Targets get only the keys that were passed, not the merged table.
            BeamNetwork.Callback<MonoBehaviourBeamCallbacks>(target => target.OnPlayerPropertiesUpdate(this, propertiesToSet));
        }
    }
}
