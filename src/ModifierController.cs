using System.Collections.Generic;

/// <summary>
/// Keeps the modifiers in force, by kind tag. GetModifiers gives null for a kind that has none.
/// </summary>
public class ModifierController
{
    private readonly Dictionary<string, List<IGameModifier>> modifiers = new Dictionary<string, List<IGameModifier>>();

    public IEnumerable<IGameModifier> GetModifiers(string tag)
    {
        List<IGameModifier> tagged;
        if (tag == null || !modifiers.TryGetValue(tag, out tagged))
        {
            return null;
        }
        return new List<IGameModifier>(tagged);
    }
}
