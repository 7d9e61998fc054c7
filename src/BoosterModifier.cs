/// <summary>
/// A modifier of the boosters (the cards' level in a run); tag is the key its kind is kept under.
/// </summary>
public class BoosterModifier : IGameModifier
{
    public const string tag = "BoosterModifier";

    /// <summary>
    /// Card levels added to each booster of the run.
    /// </summary>
    public int levelBonus = GameConsumableDefinition.CardBoostLevelModifier;

    public void Apply(Booster booster)
    {
        booster.LevelBonus += levelBonus;
    }
}
