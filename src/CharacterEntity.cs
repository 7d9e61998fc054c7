/// <summary>
/// A battle entity that is a character of the run, such as the hero.
/// </summary>
public abstract class CharacterEntity : BattleEntity
{
    /// <summary>
    /// The character's names for its life states, which are the battle entity's vitality states.
    /// </summary>
    public static class CharacterStatus
    {
        public const EntityVitalityStatus InNormalRun = EntityVitalityStatus.Alive;
    }
}
