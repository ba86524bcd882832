/// <summary>
/// Implemented by anything that reacts when a waypoint is reached.
/// </summary>
public interface IWaypointTrigger
{
    void OnWaypointReached();
}
