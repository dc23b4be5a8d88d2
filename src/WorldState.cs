/// <summary>
/// State of the game world.
/// </summary>
public enum WorldState
{
    /// <summary>
    /// Playing is 0, so an unassigned WorldState defaults to Playing.
    /// </summary>
    Playing,
    Paused,
    Over
}
