/*
 * Plain holder of a disconnect's numeric code, debug text and byte-keyed parameters.
 */
using System.Collections.Generic;

namespace BeamNetworking {
    public class DisconnectMessage {
        public short Code;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }
}
