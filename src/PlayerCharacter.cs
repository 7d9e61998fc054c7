using System.Collections;
using UnityEngine;

/// <summary>
/// The hero. Carriers and savers reserve it before they pick it up and carry it; while invincible it
/// takes no damage. A hero that starts dying while a carrier holds it stays a zombie until the
/// carrier lets go and sends it off with the end boost.
/// </summary>
public class PlayerCharacter : OwnSideRunningBattleEntity
{
    public GameObject heroVisuals;
    public Vector2 endBoostFromCarrier = new Vector2(0f, 25f);

    protected DamageSourceType dyingReason;
    protected BattleEntity dyingFrom;

    public bool IsReservedForCarrying { get; set; }

    public bool IsCarringOrReservedForCarring
    {
        get { return IsReservedForCarrying || CurrentState == CharacterState.Carried; }
    }

    public bool Invincible { get; set; }

    public bool IsMounted { get; set; }

    public virtual void ForceUnmount()
    {
        IsMounted = false;
    }

    /// <summary>
    /// A carried hero moves with its carrier, so its own push is dropped.
    /// </summary>
    public void MakeCharacterCarried(bool carried)
    {
        CurrentState = carried ? CharacterState.Carried : CharacterState.Running;
        if (carried && controller != null)
        {
            controller.additionalForce = Vector2.zero;
        }
    }

    public override bool TakeDamage(int dmg, BattleEntity source, DamageSourceType sourceType, WeaponHitPosition hitPosition = null)
    {
        if (Invincible)
        {
            return false;
        }
        return base.TakeDamage(dmg, source, sourceType, hitPosition);
    }

    public override void StartDyingSequence(DamageSourceType reason, BattleEntity from)
    {
        if (VitalityStatus != EntityVitalityStatus.Alive)
        {
            return;
        }
        VitalityStatus = EntityVitalityStatus.Zombie;
        dyingReason = reason;
        dyingFrom = from;
        if (!IsCarringOrReservedForCarring)
        {
            FinishDying();
        }
    }

    /// <summary>
    /// Sends a zombie hero off with the given push and lets it die.
    /// </summary>
    public void DoEndBoostSequence(Vector3 boost)
    {
        if (VitalityStatus != EntityVitalityStatus.Zombie)
        {
            return;
        }
        Bounce(boost);
        FinishDying();
    }

    protected void FinishDying()
    {
        SpawnDyingParticles();
        if (string.IsNullOrEmpty(dyingAnimation) || AnimationTarget == null || !gameObject.activeInHierarchy)
        {
            Die(dyingReason, dyingFrom);
            return;
        }
        StartCoroutine(PlayerDyingSequence(dyingAnimation));
    }

    protected IEnumerator PlayerDyingSequence(string animation)
    {
        PlayAnimation(animation);
        while (AnimationTarget != null && AnimationTarget.IsPlaying(animation))
        {
            yield return null;
        }
        Die(dyingReason, dyingFrom);
    }

    /// <summary>
    /// The hero stays in view when it dies; the run then offers a revive or ends.
    /// </summary>
    public override void Die(DamageSourceType reason, BattleEntity from = null)
    {
        if (VitalityStatus == EntityVitalityStatus.Dead)
        {
            return;
        }
        base.Die(reason, from);
        if (SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            SceneSingletonRequireExisting<IngameController>.Instance.PlayerDied();
        }
    }
}
