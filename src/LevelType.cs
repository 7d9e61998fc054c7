/// <summary>
/// Goal kind of a PVE level.
/// </summary>
public enum LevelType
{
    Distance,
    Boss,
    Score,
    Event,
    Distance_Alt,
}
