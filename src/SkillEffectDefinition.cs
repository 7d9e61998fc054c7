/// <summary>
/// What a character skill does; CharacterDefinition.Skill.effectId names it.
/// </summary>
public class SkillEffectDefinition
{
    public enum EffectType
    {
        Coin,
        DistanceScore,
        DestructScore,
        KillingScore,
        DiamondScore,
        FeverCharge
    }

    public string id;

    public EffectType type;

    public SkillEffectDefinition(string id, EffectType type)
    {
        this.id = id;
        this.type = type;
    }
}
