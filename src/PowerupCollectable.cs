/// <summary>
/// A power-up lying in the run: collecting it gives the hero that power-up.
/// </summary>
public class PowerupCollectable : Collectable
{
    public Powerup.powerType powerType = Powerup.powerType.shield;

    public override void Collect()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        base.Collect();
        SceneSingleton<PowerupController>.Instance.SpawnPowerup(powerType);
    }
}
