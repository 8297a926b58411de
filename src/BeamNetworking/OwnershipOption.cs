namespace BeamNetworking {
    // Fixed: only the owner can hand the view over. Takeover: any client can take it.
    public enum OwnershipOption {
        Fixed,
        Takeover
    }
}
