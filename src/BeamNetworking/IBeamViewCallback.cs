namespace BeamNetworking {
    // Anything that registers with BeamView.AddCallbackTarget.
    public interface IBeamViewCallback {
    }
}
