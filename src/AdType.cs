/// <summary>
/// Kind of advertisement.
/// </summary>
public enum AdType
{
    splash,
}
