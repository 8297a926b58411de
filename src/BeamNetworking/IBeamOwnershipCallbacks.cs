namespace BeamNetworking {
    // Registered with BeamNetwork.AddCallbackTarget; told about the ownership of every view.
    public interface IBeamOwnershipCallbacks {
        void OnOwnershipRequest(BeamView targetView, Player requestingPlayer);
        void OnOwnershipTransfered(BeamView targetView, Player previousOwner);
    }
}
