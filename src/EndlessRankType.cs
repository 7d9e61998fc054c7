/// <summary>
/// Settlement period of the endless-mode ranking.
/// </summary>
public enum EndlessRankType
{
    daily,
    weekly,
    monthly,
}
