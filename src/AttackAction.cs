using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// An action that attacks again and again: after the cooldown (the primary attribute, or the
/// secondary one) it runs Attack, and it waits while paused. The base attack plays the attack
/// animation once.
/// </summary>
public abstract class AttackAction : CompanionAction
{
    public string attackAnimation;
    [FMODUnity.EventRef]
    public string attackAudio;
    public float waitBeforeDealingDamage = 0f;

    public Action StartActionHandler;
    public Action AfterActionAnimationCleanupHandler;
    public Action FinishActionHandler;

    private Coroutine attackLoop;

    public override void Activate(BattleEntity target)
    {
        base.Activate(target);
        if (attackLoop == null)
        {
            attackLoop = StartCoroutine(AttackLoop());
        }
    }

    /// <summary>
    /// Coroutines end when the object is switched off, so the next Activate starts the loop again.
    /// </summary>
    protected virtual void OnDisable()
    {
        attackLoop = null;
    }

    protected IEnumerator AttackLoop()
    {
        while (true)
        {
            float cooldown = useSecondaryAttributeInsteadOfPrimary ? attributes[1] : attributes[0];
            do
            {
                yield return null;
                if (!isPaused)
                {
                    cooldown -= Time.deltaTime;
                }
            }
            while (cooldown > 0f || isPaused);
            yield return StartCoroutine(Attack());
        }
    }

    protected virtual IEnumerator Attack()
    {
        string animation = string.IsNullOrEmpty(attackAnimation) ? null : attackAnimation;
        if (animation != null)
        {
            owner.PlayAnimation(animation, false, 0.3f, 1f, 0f);
            while (owner.AnimationTarget != null && owner.AnimationTarget.IsPlaying(animation))
            {
                yield return null;
            }
            if (AfterActionAnimationCleanupHandler != null)
            {
                AfterActionAnimationCleanupHandler();
            }
        }
    }

    /// <summary>
    /// Called when the owner has run into the player.
    /// </summary>
    public virtual void HitPlayer()
    {
    }
}
