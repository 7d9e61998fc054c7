/*
 * Makes a battle entity fight whatever entity of another side enters its trigger. On contact,
 * damage is traded both ways at the end of the frame, and an airborne player may be bounced. On
 * death it tells IngameController. Unless it left the screen, it also awards score and dispatches
 * its configured events. WakeUp resets per-life state (collider, visuals, disarm and weapon-used
 * flags, cached player), so one instance can be woken again after dying. Control runs
 * OnTriggerEnter, then DeferredCollision, then CollidedWithBattleEntity, then BounceCharacter.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BattleEntityDaemon))]
public class ActiveBattleEntity : BattleEntity
{
    [Header("ActiveBattleEntity")]
    public PlayAnimationOnTriggerEnter attackAnimationHandler;
    /// <summary>
    /// Each member has an explicit integer value, and Unity serializes enum fields by that integer,
    /// so renumbering would change the meaning of values already set in the inspector.
    /// </summary>
    public enum EntityType
    {
        StompableMelee = 0,
        UnStompableMelee = 1,
        Rocket = 2,
        Hovering = 3,
        Building = 4,
        Harmless = 5,
        Weapon = 6,
        Boss = 7,
        HitBossWeapon = 8,
        UnDefined     = 9
    }

    public EntityType entityType;
    public bool bouncePlayer = false;

    /// <summary>
    /// Handed to OwnSideRunningBattleEntity.Bounce; the default pushes straight up by 10 on y.
    /// </summary>
    public Vector3 pushForce = new Vector3(0.0f, 10.0f, 0.0f);

    /// <summary>
    /// Awarded in Die only when greater than zero and the death reason is not OutOfScreen.
    /// </summary>
    public int scoreFromDestroying = 0;
    public IngameCollectables scoreType = IngameCollectables.Enemy;

    public Collider colliderToDisableOnDeath;

    public GameEvent[] eventsToDispatchOnDeath = null;

    protected PlayerCharacter target;

    /// <summary>
    /// Set after the first weapon contact outside Exercise mode; it blocks later weapon contacts
    /// until WakeUp clears it.
    /// </summary>
    protected bool weaponUsed = false;

    public override void WakeUp()
    {
        gameObject.SetActive(true);
        base.WakeUp();

        if (attackAnimationHandler != null)
        {
            // With this filter, the handler reacts only to a player's collider while this entity
            // is alive.
            attackAnimationHandler.ShouldReactFilter = PlayAttackAnimationFilter;
        }

        // The player is looked up again on every wake-up rather than kept from an earlier life.
        target = SceneSingletonRequireExisting<IngameController>.Instance.Player;
        IsDisarmed = false;
        if (colliderToDisableOnDeath != null)
        {
            colliderToDisableOnDeath.enabled = true;
        }
        ShowVisuals(true);
        weaponUsed = false;
    }

    public override void StartDyingSequence(DamageSourceType reason, BattleEntity from)
    {
        if (colliderToDisableOnDeath != null)
        {
            colliderToDisableOnDeath.enabled = false;
        }
        // The collider is disabled before the base sequence runs, and the controller is told only
        // after it.
        base.StartDyingSequence(reason, from);
        SceneSingletonRequireExisting<IngameController>.Instance.ActiveBattleEntityDied(this, reason, from);
    }

    public override void Die(DamageSourceType reason, BattleEntity from = null)
    {
        base.Die(reason, from);

        // Entities that leave the screen die without awarding score or dispatching events.
        if (reason != DamageSourceType.OutOfScreen)
        {
            if (scoreFromDestroying > 0)
            {                
                SceneSingletonRequireExisting<IngameController>.Instance.ResourceCollected(scoreType, scoreFromDestroying);
            }

            if (eventsToDispatchOnDeath != null)
            {
                foreach (GameEvent toDispatch in eventsToDispatchOnDeath)
                {
                    Singleton<EventController>.Instance.EventOccurred(toDispatch, null);
                }
            }
        }
    }

    public override void EnemyCollidedWithWeapon(ProxyWeapon weapon, BattleEntity entity)
    {
        if (IsDisarmed || weaponUsed)
        {
            return;
        }
        base.EnemyCollidedWithWeapon(weapon, entity);
        // In Exercise mode the flag stays false, so one entity can take any number of weapon hits.
        if (GameController.CurrentGameMode != GameController.GameMode.Exercise) { weaponUsed = true; }
    }

    protected virtual bool PlayAttackAnimationFilter(Collider coll)
    {
        if (VitalityStatus != EntityVitalityStatus.Alive)
        {
            return false;
        }

        // A player is recognised by a PlayerCharacter on the collider's parent, not on the
        // collider itself.
        if (coll.transform.parent != null)
        {
            PlayerCharacter target = coll.transform.parent.GetComponent<PlayerCharacter>();
            if (target != null)
            {
                return true;
            }
        }
        return false;
    }

    protected virtual void OnTriggerEnter(Collider coll) 
    {
        // Looks for the BattleEntity first on the collider, then on its parent.
        BattleEntity ent = coll.GetComponent<BattleEntity>();
        if (ent == null && coll.transform.parent != null)
        {
            ent = coll.transform.parent.GetComponent<BattleEntity>();
        }
        if (ent == null)
        {
            return;
        }
        if (ent.OnSameSide(sidedWith))
        {
            return;
        }
        // Handling is deferred to the end of the frame, so CanInteractWith checks vitality as it
        // stands then, not at trigger time.
        StartCoroutine(DeferredCollision(ent, coll));
    }

    protected IEnumerator DeferredCollision(BattleEntity ent, Collider coll)
    {
        yield return new WaitForEndOfFrame();
        CollidedWithBattleEntity(ent, coll);
    }

    protected virtual void CollidedWithBattleEntity(BattleEntity ent, Collider coll)
    {
        if (CanInteractWith(ent))
        {
            bool bWeaponStop = false;

            // Hit point is the spot on the other collider's bounds nearest this entity's position.
            WeaponHitPosition weaponHitPosition = new WeaponHitPosition(coll.ClosestPointOnBounds(transform.position));

            if (this is BossEntity)
            {
                // Against a boss, a Snowball or Hail is un-disarmed for the exchange and disarmed
                // after it, so it ends disarmed whatever its prior state.
                if (ent is Snowball || ent is Hail)
                {
                    ent.IsDisarmed = false;
                    bWeaponStop = true;
                }
            }
            // Damage is symmetric: each side takes the other's ActualDamage and is told of the
            // encounter.
            ent.TakeDamage(ActualDamage, DamageDealer, damageType, weaponHitPosition);
            ent.EnemyEntityEncountered(this);
            TakeDamage(ent.ActualDamage, ent.DamageDealer, ent.damageType, weaponHitPosition);
            EnemyEntityEncountered(ent);

            if (bWeaponStop == true)
            {
                ent.IsDisarmed = true;
            }

            if (bouncePlayer)
            {
                OwnSideRunningBattleEntity p = ent as OwnSideRunningBattleEntity;
                if (p != null)
                {
                    BounceCharacter(p);
                }
            }
        }
    }

    protected virtual bool CanInteractWith(BattleEntity ent)
    {
        return VitalityStatus == EntityVitalityStatus.Alive && ent.VitalityStatus == EntityVitalityStatus.Alive;
    }

    protected virtual void BounceCharacter(OwnSideRunningBattleEntity p)
    {
        // Grounded or carried characters are not bounced, and then no PlayerBounced event is sent.
        if (p.IsGrounded || p.CurrentState == OwnSideRunningBattleEntity.CharacterState.Carried)
        {
            return;
        }

        Singleton<EventController>.Instance.EventOccurred(GameEvent.PlayerBounced, null);
        p.Bounce(pushForce);
    }
}
