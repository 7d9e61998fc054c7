/// <summary>
/// Body part a customization attachment goes on; each part maps to one slot path. No file names a
/// part, so the customization assets give parts by number.
/// </summary>
public enum CustomizationPart
{
}
