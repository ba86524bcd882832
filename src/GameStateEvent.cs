/// <summary>
/// Names the events for a round or a game starting and ending.
/// </summary>
public enum GameStateEvent
{
    RoundEnded,

    RoundStarted,

    GameEnded,

    GameStarted
}
