/*
 * A BeamView callback target told each ownership change, new owner then previous.
 */
namespace BeamNetworking {
    public interface IOnBeamViewOwnerChange : IBeamViewCallback {
        void OnOwnerChange(Player newOwner, Player previousOwner);
    }
}
