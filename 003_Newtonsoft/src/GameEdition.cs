/// <summary>
/// Stored as a number in profiles: BoxIsland is 0, HourOfCode is 1.
/// </summary>
public enum GameEdition
{
    BoxIsland,
    HourOfCode
}
