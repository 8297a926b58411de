/*
 * The streaming choice stored on each BeamView: off, or unreliable on change.
 */
namespace BeamNetworking {
    public enum ViewSynchronization {
        Off,
        UnreliableOnChange
    }
}
