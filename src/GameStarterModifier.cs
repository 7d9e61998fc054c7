/// <summary>
/// A start bonus of the run (a dash or a shield from the start); IngameController applies the ones
/// in force when the run starts.
/// </summary>
public class GameStarterModifier : IGameModifier
{
    public const string tag = "GameStarterModifier";

    public Powerup.powerType powerup;

    public GameStarterModifier(Powerup.powerType powerup)
    {
        this.powerup = powerup;
    }

    public void Apply()
    {
        SceneSingleton<PowerupController>.Instance.SpawnPowerup(powerup);
    }
}
