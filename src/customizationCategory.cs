/// <summary>
/// Clothing category of a customization item; one item of a category is worn at a time. No file
/// names a category, so the customization assets give categories by number.
/// </summary>
public enum customizationCategory
{
}
