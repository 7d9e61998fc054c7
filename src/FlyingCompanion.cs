using UnityEngine;

/// <summary>
/// A companion flying along with the run. When it starts running it wakes up, its mover starts
/// following, and its actions start in the service of the hero (or of the boss, for a companion on
/// the enemy side).
/// </summary>
public class FlyingCompanion : BattleEntity
{
    /// <summary>
    /// The card's primary attribute.
    /// </summary>
    public float primaryAttribute;

    public virtual void StartRunning()
    {
        gameObject.SetActive(true);
        WakeUp();
        ShowVisuals(true);

        FollowingBattleEntityMover mover = GetComponent<FollowingBattleEntityMover>();
        if (mover != null)
        {
            mover.StartMoving();
        }

        IngameController controller = SceneSingletonRequireExisting<IngameController>.Instance;
        BattleEntity served = sidedWith == Side.Player ? (BattleEntity)controller.Player : controller.BossInstance;
        foreach (CompanionAction action in GetComponentsInChildren<CompanionAction>())
        {
            action.Activate(served);
        }
    }

    /// <summary>
    /// Stops the companion's particle effects; a companion without any has nothing to stop.
    /// </summary>
    public virtual void DisableParticleSystem()
    {
    }
}
