/// <summary>
/// The difficulty of a PVE level; its value is the difficulty index of the level tables.
/// </summary>
public enum LevelDifficulty
{
    Normal,
    Hard
}
