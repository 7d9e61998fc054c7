/// <summary>
/// Layers of time scale that TimeController keeps apart and combines: the whole game, the
/// movement of the run, and effects.
/// </summary>
public enum TimeLayer
{
    Game,
    Movement,
    Effects,
}
