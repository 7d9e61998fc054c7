using System;
using System.Collections.Generic;

/// <summary>
/// Looks up skill effects by the effectId of a character skill. The id is the name of the effect
/// type (case ignored), for example "Coin" or "feverCharge".
/// </summary>
public static class SkillEffectDefinitions
{
    static Dictionary<string, SkillEffectDefinition> definitions = new Dictionary<string, SkillEffectDefinition>();

    /// <summary>
    /// Null for an id that names no effect type.
    /// </summary>
    public static SkillEffectDefinition GetDefinitionForId(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        SkillEffectDefinition definition;
        if (!definitions.TryGetValue(id, out definition))
        {
            SkillEffectDefinition.EffectType type;
            if (!Enum.TryParse<SkillEffectDefinition.EffectType>(id, true, out type) || !Enum.IsDefined(typeof(SkillEffectDefinition.EffectType), type))
            {
                return null;
            }
            definition = new SkillEffectDefinition(id, type);
            definitions[id] = definition;
        }
        return definition;
    }
}
