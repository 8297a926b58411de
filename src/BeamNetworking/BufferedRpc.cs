namespace BeamNetworking {
    // A call made with AllBuffered or OthersBuffered, kept in the room.
    public class BufferedRpc {
        public int ViewID { get; }
        public string MethodName { get; }
        public RpcTarget Target { get; }
        public object[] Parameters { get; }

        public BufferedRpc(int ViewID, string MethodName, RpcTarget Target, object[] Parameters) {
            this.ViewID = ViewID;
            this.MethodName = MethodName;
            this.Target = Target;
            this.Parameters = Parameters;
        }
    }
}
