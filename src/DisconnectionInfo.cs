/// <summary>
/// Describes a multiplayer disconnection: its error, whether this player was host, and whether they
/// left on their own.
/// </summary>
public struct DisconnectionInfo
{
    public MultiplayerErrors error;

    public bool wasHost;

    public bool disconnectedMyself;
}
