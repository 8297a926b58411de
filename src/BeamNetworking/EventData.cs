/*
 * Wraps an event's byte-keyed parameter dictionary and reads the event code, sender and custom
 * data from fixed keys within it.
 */
using System.Collections.Generic;

namespace BeamNetworking {
    public class EventData {
        public byte CodeKey = 244;
        public Dictionary<byte, object> Parameters;
        public byte SenderKey = 254;
        public byte CustomDataKey = 245;

        public EventData() {
            Parameters = new Dictionary<byte, object>();
        }

        public EventData(Dictionary<byte, object> Parameters) {
            this.Parameters = Parameters;
        }

        /// <summary>
        /// Returns null when the key is absent instead of throwing.
        /// </summary>
        public object this[byte key] {
            get {
                if (Parameters.TryGetValue(key, out var obj))
                    return obj;
                return null;
            }
        }

        public byte Code {
            // Throws if no code entry exists, and the unboxing cast needs a stored byte, so a
            // boxed int would fail.
            get => (byte) Parameters[CodeKey];
            set => Parameters[CodeKey] = value;
        }

        public int Sender {
            get {
                // A missing sender reads as 0.
                var sender = this[SenderKey];
                if (sender != null) return (int) sender;
                return 0;
            }
        }

        public object CustomData => Parameters[CustomDataKey];
    }
}
