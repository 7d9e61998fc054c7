/*
 * Turns a target into an animal when the owner's Spine animation fires a "sheep" event. Activate
 * subscribes StartChangeSequence to those animation events. Attack finds a target, stores it in
 * attackTarget and starts the attack animation. The animation event then runs changeSequence on
 * that stored target. For a boss, changeSequence also pauses its skills for attributes[1] seconds,
 * and afterwards it clears the target.
 */
using System.Collections;
using UnityEngine;
using Spine;

public class ChangeEnemyAttack : SeekAttackAction
{
    public override void Activate(BattleEntity target)
    {
        base.Activate(target);

        // Removing before adding keeps a single subscription when Activate is called more than
        // once.
        owner.AnimationTarget.state.Event -= StartChangeSequence;
        owner.AnimationTarget.state.Event += StartChangeSequence;
    }

    protected override IEnumerator Attack()
    {
        attackTarget = TryToFindAttackTarget();
        // Polls every half second for a target; pausing ends the wait.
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
        // Attack returns right after starting the animation; the change itself waits for the
        // animation event.
        StartCoroutine(PlayAttackAnimationSequence());
    }

    protected void StartChangeSequence(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Only the event named "sheep" triggers the change; every other animation event is
        // ignored.
        if (e.Data.Name == "sheep")
        {

            StartCoroutine(changeSequence(attackTarget));
        }
    }

    protected IEnumerator changeSequence(BattleEntity entity)
    {
        SoundManager<GameSoundManager>.instance.PlaySoundOnce(attackAudio);

        Singleton<EventController>.Instance.EventOccurred(GameEvent.CardEffect, GameEventString.WitchSheep);

        // attributes[1] is used both as the animal duration argument and as the boss pause time.
        // With 4 it is passed as the duration, and a boss has its skills paused for about 4
        // seconds, measured by summing frame deltas.
        entity.ChangeToAnimal(attributes[1]);

        BossEntity boss = entity.GetComponent<BossEntity>();

        // Non-boss targets skip the pause and go straight to clearing the target.
        if (boss != null)
        {
            boss.PauseSkills(null);
            float timer = 0f;
            while (timer < attributes[1])
            {
                timer += Time.deltaTime;
                yield return null;
            }
            boss.ResumeSkills();
        }

        // Cleared so a later attack has to search for a fresh target.
        attackTarget = null;

        yield return null;
    }

    protected IEnumerator PlayAttackAnimationSequence()
    {
        var animation = string.IsNullOrEmpty(attackAnimation) ? null : attackAnimation;
        if (animation != null)
        {
            SoundManager<GameSoundManager>.instance.PlaySoundOnce(chargeAudio);
            owner.PlayAnimation(animation);

            // Without an AnimationTarget the sequence does not wait and runs the cleanup handler
            // at once.
            if (owner.AnimationTarget != null)
            {
                while (owner.AnimationTarget.IsPlaying(animation))
                {
                    yield return null;
                }
            }

            if (AfterActionAnimationCleanupHandler != null)
            {
                AfterActionAnimationCleanupHandler();
            }
        }
    }

    protected override BattleEntity TryToFindAttackTarget()
    {
        // A boss takes priority. If a boss exists but is Zombie or Dead, no enemy search happens
        // and null is returned.
        BossEntity boss = SceneSingletonRequireExisting<IngameController>.Instance.BossInstance;

        if (boss != null)
        {
            if (boss.VitalityStatus != BattleEntity.EntityVitalityStatus.Zombie && boss.VitalityStatus != BattleEntity.EntityVitalityStatus.Dead)
            {
                return boss;
            }
        }
        else
        {
            Transform playerTransform = SceneSingletonRequireExisting<IngameController>.Instance.Player.transform;
            // Searches a sphere of radius attackRadius around the damage-area centre, limited to
            // the EnemyLayer bit.
            Collider[] colliders = Physics.OverlapSphere(GetDamageAreaCenterPosition(), attackRadius, 1 << LayerMask.NameToLayer("EnemyLayer"));
            foreach (Collider collider in colliders)
            {
                ActiveBattleEntity target = collider.GetComponent<ActiveBattleEntity>();
                // A collider may sit on a child object, so the parent is checked for the entity.
                if (target == null && collider.transform.parent != null)
                {
                    target = collider.transform.parent.GetComponent<ActiveBattleEntity>();
                }

                if (target == null)
                {
                    continue;
                }

                // Skips entities that are not Alive, are on the owner's side, or are Hovering or
                // Building types.
                if (target.VitalityStatus != BattleEntity.EntityVitalityStatus.Alive
                    || target.OnSameSide(owner.sidedWith) || target.entityType == ActiveBattleEntity.EntityType.Hovering || target.entityType == ActiveBattleEntity.EntityType.Building)
                {
                    continue;
                }

                // Keeps only targets at or left of the player's x. The first match in the overlap
                // results is returned.
                if (target.transform.position.x > playerTransform.position.x)
                {
                    continue;
                }

                return target;
            }
        }

        return null;
    }
}
