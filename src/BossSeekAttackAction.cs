/*
 * Drives a boss attack that waits for a living player, plays an optional wind-up animation, then
 * moves the boss straight to the player's position. The move runs through a ManualCoroutineUpdater
 * added in Start, so HitPlayer can stop it early when the boss makes contact.
 * IsActionOverridingMovement is false while waiting, true during the move, and false again on
 * finish or interrupt. The optional handlers fire in the order StartActionHandler,
 * AfterActionAnimationCleanupHandler (twice), then FinishActionHandler.
 */
using System.Collections;
using UnityEngine;

public class BossSeekAttackAction : AttackAction
{
    public string BeforeAttackAnimation;
    public float attackSpeed = 100f;
    public float retreatTime = 3f;
    public Vector2 attackOffsetFromPlayerTarget = Vector2.zero;
    public float attackRadius = 10f;

    /// <summary>
    /// Created in Start; Attack and HitPlayer both rely on it existing before they run.
    /// </summary>
    protected ManualCoroutineUpdater coroutineUpdater;
    /// <summary>
    /// Kept so HitPlayer can stop exactly the move that is in progress.
    /// </summary>
    private IEnumerator attackMoveCorutine;

    void Start()
    {
        coroutineUpdater = gameObject.AddComponent<ManualCoroutineUpdater>();
    }

    protected override IEnumerator Attack()
    {
        BattleEntity attackTarget = TryToFindAttackTarget();
        // Polls every half second until a target appears; pausing ends the wait with no target.
        while (attackTarget == null && !isPaused)
        {
            IsActionOverridingMovement = false;
            yield return new WaitForSeconds(0.5f);
            attackTarget = TryToFindAttackTarget();
        }

        // Reached only when paused before any target was found.
        if (attackTarget == null)
        {
            CleanupAfterInterrupt();
            yield break;
        }

        if(StartActionHandler != null)
        {
            StartActionHandler();
        }

        if (!string.IsNullOrEmpty(BeforeAttackAnimation))
        {
            owner.PlayAnimation(BeforeAttackAnimation, false);
            // Blocks the attack until the wind-up animation has stopped playing.
            while (owner.AnimationTarget.IsPlaying(BeforeAttackAnimation))
            {
                yield return null;
            }
        }

        SoundManager<GameSoundManager>.instance.PlaySoundOnce(attackAudio);

        var animation = string.IsNullOrEmpty(attackAnimation) ? null : attackAnimation;
        if (animation != null)
        {
            owner.PlayAnimation(animation, true);
            if(AfterActionAnimationCleanupHandler != null)
            {
                // Invoked right after the attack animation starts and again after the move ends.
                AfterActionAnimationCleanupHandler();
            }
        }

        Vector3 targetPosition = attackTarget.transform.position;
        IsActionOverridingMovement = true;


        targetPosition.x = attackTarget.transform.position.x;

        // The rate passed on shrinks as the distance grows: attackSpeed 100 over a distance of 20
        // gives 5, over 50 gives 2. A zero distance yields an infinite float.
        float dist = (targetPosition - transform.position).magnitude;
        attackMoveCorutine = UtilityFunctions.MoveToPosition(transform
        , transform.position, targetPosition, attackSpeed / dist);
        // Resumes when the move completes or when HitPlayer stops it.
        yield return coroutineUpdater.StartManualCoroutine(attackMoveCorutine);

        if (AfterActionAnimationCleanupHandler != null)
        {
            AfterActionAnimationCleanupHandler();
        }

        if (FinishActionHandler != null)
        {
            FinishActionHandler();
        }

        // A pause during the move takes the interrupt cleanup path instead of the normal end.
        if (isPaused)
        {
            CleanupAfterInterrupt();
            yield break;
        }

        IsActionOverridingMovement = false;
    }


    protected virtual void CleanupAfterInterrupt()
    {
        IsActionOverridingMovement = false;
    }

    /// <summary>
    /// Returns the player only while it is neither Zombie nor Dead, otherwise null.
    /// </summary>
    protected BattleEntity TryToFindAttackTarget()
    {
        
        if (SceneSingletonRequireExisting<IngameController>.Instance.Player != null)
        {
            var target = SceneSingletonRequireExisting<IngameController>.Instance.Player;
            if (target.VitalityStatus != BattleEntity.EntityVitalityStatus.Zombie && target.VitalityStatus != BattleEntity.EntityVitalityStatus.Dead)
            {
                return target;
            }
        }
        
        return null;
    }

    public override void HitPlayer()
    {
        base.HitPlayer();

        // Null until the first move starts, so a hit before any attack only runs the base
        // behaviour.
        if( attackMoveCorutine != null )
        {
            coroutineUpdater.StopManualCoroutine(attackMoveCorutine);
        }
    }
}
