/*
 * Who an RPC reaches; the Buffered forms also keep it in the room.
 */
namespace BeamNetworking {
    public enum RpcTarget {
        All,
        Others,
        AllBuffered,
        OthersBuffered
    }
}
