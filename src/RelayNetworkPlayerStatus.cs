/// <summary>
/// The three stages a networked player's status can be in.
/// </summary>
public enum RelayNetworkPlayerStatus
{
    Joining,
    Paused,
    Active
}
