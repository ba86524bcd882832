/// <summary>
/// Gives the reason a multiplayer session ended, with None for no error.
/// </summary>
public enum MultiplayerErrors
{
    None,

    NetworkProblem,

    OpponentLeft,

    OpponentLeftMidGame
}
