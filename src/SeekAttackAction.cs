/*
 * Companion attack that finds a target, charges at it, damages enemies around its own position and
 * then returns to its starting height near the player target. While a living boss exists it
 * targets the boss; otherwise it takes the first alive opposing enemy within attackRadius of an
 * offset point near the player target. A boss attack can turn into a wild attack that sticks to
 * the boss and repeats several times, and a Spine sound event picks the audio for the running
 * attack kind.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class SeekAttackAction : AttackAction
{
    public string ChargingAnimation;
    public string BeforeAttackAnimation;
    public string BeforeSpecialAttackAnimation;
    public string NormalAttackAnimation;
    public string SpecialAttackAnimation;

    [EventRef] public string chargeAudio;
    [EventRef] public string hornetAttackAudio;
    [EventRef] public string wildAttackAudio;

    [Header("SeekAttackAction")]
    public float attackSpeed = 100f;
    public float retreatTime = 3f;
    public Vector2 attackOffsetFromPlayerTarget = Vector2.zero;
    public float attackRadius = 10f;
    public float damageRadius = 5f;

    protected bool followAttckTarget = false;
    protected BattleEntity attackTarget;
    protected bool wildAttack = false;

    public override void Activate(BattleEntity target)
    {
        base.Activate(target);
        // Removing the handler before adding it keeps repeated activations from subscribing it
        // twice.
        owner.AnimationTarget.state.Event -= PlayAttackSound;
        owner.AnimationTarget.state.Event += PlayAttackSound;
    }

    protected void PlayAttackSound(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Reacts only to Spine events named sound; wildAttack decides which clip plays.
        if (e.Data.name != "sound") return;
        if (wildAttack)
        {
            SoundManager<GameSoundManager>.instance.PlaySoundOnce(wildAttackAudio);
        }
        else
        {
            SoundManager<GameSoundManager>.instance.PlaySoundOnce(hornetAttackAudio);
        }
    }

    protected override IEnumerator Attack()
    {
        attackTarget = TryToFindAttackTarget();
        // Checks again every half second until a target appears or the action is paused.
        while (attackTarget == null && !isPaused)
        {
            IsActionOverridingMovement = false;
            yield return new WaitForSeconds(0.5f);
            attackTarget = TryToFindAttackTarget();
        }

        if (attackTarget == null)
        {
            CleanupAfterInterrupt();
            yield break;
        }

        IsActionOverridingMovement = true;
        // The starting height is reused as the retreat height at the end.
        float heightToReturnTo = transform.position.y;
        // Wild attacks happen only against bosses, with chance attributes[2]; e.g. 0.25 makes
        // about one boss attack in four wild.
        wildAttack = attackTarget is BossEntity && Random.Range(0f, 1f) <= attributes[2];
        if (wildAttack)
        {
            if (!string.IsNullOrEmpty(BeforeSpecialAttackAnimation))
            { // play beforeAttackAnim
                owner.PlayAnimation(BeforeSpecialAttackAnimation, false, 0.3f, 1f, 0f, 1f);
                while (owner.AnimationTarget.IsPlaying(BeforeSpecialAttackAnimation))
                {
                    yield return null;
                }
            }

            owner.PlayAnimation(ChargingAnimation, true, 0.3f, 1f, 0f);
            // attackSpeed divided by this distance is the rate given to the move, e.g. 100 / 50 =
            // 2.
            float dist = (attackTarget.transform.position - transform.position).magnitude;
            if (attackTarget is BossEntity)
            {
                PlayChargeSound();
                // The (3, -2) offset matches the spot that FollowTargetSequence holds relative to
                // HitPosition.
                yield return StartCoroutine(UtilityFunctions.MoveToBossHitPosition(transform, transform.position, attackSpeed / dist, new Vector3(3f, -2f, 0)));
            }
            else
            {
                PlayChargeSound();
                yield return StartCoroutine(UtilityFunctions.MoveToPosition(transform, transform.position, attackTarget.transform, attackSpeed / dist, Vector3.zero));
            }
            // Keeps the saver on the target until the repeat loop clears this flag.
            followAttckTarget = true;
            StartCoroutine(FollowTargetSequence(attackTarget));
            attackAnimation = SpecialAttackAnimation;
            int attackCount = 0; 
            // Runs attributes[1] rounds, truncated, e.g. 3.7 gives three; each round waits for the
            // base attack, deals area damage, then waits waitBeforeDealingDamage.
            while (attackCount < (int)attributes[1])
            {
                yield return StartCoroutine(base.Attack());
                DoDamage(attackTarget);
                yield return new WaitForSeconds(waitBeforeDealingDamage);
                attackCount++;
            }
            followAttckTarget = false;
        }
        else
        {
            if (!string.IsNullOrEmpty(BeforeAttackAnimation))
            { // play beforeAttackAnim
                owner.PlayAnimation(BeforeAttackAnimation, false, 0.3f, 1f, 0f, 1f);
                while (owner.AnimationTarget.IsPlaying(BeforeAttackAnimation))
                {
                    yield return null;
                }
            }
            float dist = (attackTarget.transform.position - transform.position).magnitude;
            owner.PlayAnimation(ChargingAnimation, true, 0.3f, 1f, 0f);
            if (attackTarget is BossEntity)
            {
                PlayChargeSound();
                yield return StartCoroutine(UtilityFunctions.MoveToBossHitPosition(transform, transform.position, attackSpeed / dist, new Vector3(3f, -2f, 0)));
            }
            else
            {
                PlayChargeSound();
                yield return StartCoroutine(UtilityFunctions.MoveToPosition(transform, transform.position, attackTarget.transform, attackSpeed / dist, Vector3.zero));
            }
            attackAnimation = NormalAttackAnimation;
            // The normal attack starts the base animation without waiting and deals damage at
            // once.
            StartCoroutine(base.Attack());
            DoDamage(attackTarget);
        }

        if (AfterActionAnimationCleanupHandler != null) AfterActionAnimationCleanupHandler();

        // A pause at this point skips the retreat.
        if (isPaused)
        {
            CleanupAfterInterrupt();
            yield break;
        }

        Transform pTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.targetTransform;
        // The vertical offset is the starting height minus the player target's height, e.g. 12 - 4
        // = 8, so target plus offset equals the starting height.
        yield return StartCoroutine(
            UtilityFunctions.MoveToPositionIgnoringZ(transform, transform.position,
                pTarget, 1f / retreatTime, Vector2.up * (heightToReturnTo - pTarget.position.y))
        );
        IsActionOverridingMovement = false;
        attackTarget = null;
    }

    private void PlayChargeSound()
    {
        SoundManager<GameSoundManager>.instance.PlaySoundOnce(chargeAudio);
    }

    /// <summary>
    /// Hands movement back when the attack is abandoned; subclasses can extend it.
    /// </summary>
    protected virtual void CleanupAfterInterrupt()
    {
        IsActionOverridingMovement = false;
    }

    /// <summary>
    /// A disarmed owner deals no damage and raises no event. Otherwise enemies within damageRadius
    /// of the saver's own position are hit, with the boss flag set when the target is a boss.
    /// </summary>
    protected virtual void DoDamage(BattleEntity attackTarget)
    {
        if (owner.IsDisarmed)
        {
            return;
        }
        Singleton<EventController>.Instance.EventOccurred(GameEvent.CardEffect, GameEventString.HornetAttack);
        UtilityFunctions.DestroyEnemiesAroundArea(owner, transform.position, damageRadius, attackTarget is BossEntity, false);
    }

    /// <summary>
    /// While a boss instance exists, only the boss is considered: it is returned unless it is
    /// Zombie or Dead, and ordinary enemies are not searched. Without a boss, the first collider in
    /// OverlapSphere order whose own or parent ActiveBattleEntity is alive and on another side is
    /// returned, not the nearest one.
    /// </summary>
    protected virtual BattleEntity TryToFindAttackTarget()
    {
        BossEntity boss = SceneSingletonRequireExisting<IngameController>.Instance.BossInstance;

        if (boss != null)
        {
            if (boss.VitalityStatus != BattleEntity.EntityVitalityStatus.Zombie
                && boss.VitalityStatus != BattleEntity.EntityVitalityStatus.Dead)
            {
                return boss;
            }
        }
        else
        {
            Collider[] cols = Physics.OverlapSphere(GetDamageAreaCenterPosition(), attackRadius, 1 << LayerMask.NameToLayer("EnemyLayer"));
            foreach (Collider col in cols)
            {
                ActiveBattleEntity battleEntity = col.GetComponent<ActiveBattleEntity>();
                if (battleEntity == null && col.transform.parent != null)
                {
                    battleEntity = col.transform.parent.GetComponent<ActiveBattleEntity>();
                }
                if (battleEntity == null)
                {
                    continue;
                }
                if (battleEntity.VitalityStatus != BattleEntity.EntityVitalityStatus.Alive || battleEntity.OnSameSide(owner.sidedWith))
                {
                    continue;
                }
                return battleEntity;
            }
        }
        return null;
    }

    protected Vector3 GetDamageAreaCenterPosition()
    {
        // Centred on the player target while running and on the saver itself while paused; the
        // offset is then added, and Z is taken from the saver.
        Vector3 center = !isPaused ? SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.targetTransform.position : transform.position;
        center.x += attackOffsetFromPlayerTarget.x;
        center.y += attackOffsetFromPlayerTarget.y;
        center.z = transform.position.z;
        return center;
    }

    protected virtual void OnDrawGizmos()
    {
        // Yellow shows the search sphere and red the damage sphere.
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(GetDamageAreaCenterPosition(), attackRadius);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, damageRadius);
    }

    /// <summary>
    /// Runs each frame while followAttckTarget is set; a boss is tracked at HitPosition plus (3,
    /// -2), other targets at their own position, keeping the saver's Z.
    /// </summary>
    protected IEnumerator FollowTargetSequence(BattleEntity attackTarget)
    {
        BossEntity boss = attackTarget as BossEntity;
        bool isBoss = boss != null;
        while (followAttckTarget)
        {
            if (isBoss)
            {
                transform.position = new Vector3(boss.HitPosition.x + 3f, boss.HitPosition.y - 2f, transform.position.z);
            }
            else
            {
                transform.position = new Vector3(attackTarget.transform.position.x, attackTarget.transform.position.y, transform.position.z);
            }
            yield return null;
        }
    }
}
