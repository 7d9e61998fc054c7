/// <summary>
/// How an advertisement's showings are limited.
/// </summary>
public enum AdLimitType
{
    Count,
}
