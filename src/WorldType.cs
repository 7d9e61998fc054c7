/// <summary>
/// Kind of world a run is built from; GameInitializer picks the generator by it.
/// </summary>
public enum WorldType
{
    /// <summary>A level: fixed segments once, then cycle segments.</summary>
    Fixed,
    /// <summary>Endless mode (and the arena): start part, fixed sections, then random and transition sections.</summary>
    Endless,
    /// <summary>The tutorial level, built like a fixed level.</summary>
    Tutorial,
    /// <summary>Endless world of the classic mode.</summary>
    Classic,
    /// <summary>Endless world of a match.</summary>
    Match,
}
