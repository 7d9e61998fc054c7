using UnityEngine;

/// <summary>
/// The boss of a boss run. Weapons are aimed at its hit position. Its skills (the actions serving
/// it) can be paused, pauses nesting; its attacks are told when it runs into the hero.
/// </summary>
public class BossEntity : ActiveBattleEntity
{
    public Transform hitPositionNode;

    public Vector3 HitPosition
    {
        get { return hitPositionNode != null ? hitPositionNode.position : transform.position; }
    }

    /// <summary>
    /// Waking the boss starts what it carries: its mover follows the run and its own actions (its
    /// dash) start in its service.
    /// </summary>
    public override void WakeUp()
    {
        base.WakeUp();
        BossMover mover = GetComponent<BossMover>();
        if (mover != null)
        {
            mover.StartMoving();
        }
        foreach (CompanionAction action in GetComponents<CompanionAction>())
        {
            action.Activate(this);
        }
    }

    /// <summary>
    /// The run hears of the boss's dying as it starts (IngameController.bossDie and its dying
    /// sequence), so a revive offer or the hero's death no longer ends the run a second time.
    /// </summary>
    public override void StartDyingSequence(DamageSourceType reason, BattleEntity from)
    {
        if (SceneSingletonRequireExisting<IngameController>.DoesInstanceExist && SceneSingletonRequireExisting<IngameController>.Instance.BossInstance == this)
        {
            SceneSingletonRequireExisting<IngameController>.Instance.bossDie = true;
            SceneSingletonRequireExisting<IngameController>.Instance.OnBossStartDyingSequence();
        }
        base.StartDyingSequence(reason, from);
    }

    public override void EnemyEntityEncountered(BattleEntity entity)
    {
        base.EnemyEntityEncountered(entity);
        if (entity is PlayerCharacter)
        {
            foreach (AttackAction attack in GetComponentsInChildren<AttackAction>())
            {
                attack.HitPlayer();
            }
        }
    }
}
