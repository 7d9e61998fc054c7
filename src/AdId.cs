/// <summary>
/// Which advertisement placement an ad limit or reward belongs to.
/// </summary>
public enum AdId
{
    splash,
}
