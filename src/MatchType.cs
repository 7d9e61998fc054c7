/// <summary>
/// Kind of tournament.
/// </summary>
public enum MatchType
{
    COIN,
}
