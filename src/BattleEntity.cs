// The rocket, the running enemy and the running carrier name the life state ActiveVitalityStatus;
// it is the same state as BattleEntity.EntityVitalityStatus.
global using ActiveVitalityStatus = BattleEntity.EntityVitalityStatus;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anything that fights in a run: it belongs to a side, deals damage, takes damage (after its damage
/// mitigators have had their say), dies through a dying sequence and can be turned into an animal
/// for a while. Respawning wakes it up again.
/// </summary>
public abstract class BattleEntity : Respawnable
{
    public enum DamageSourceType
    {
        Normal,
        Gap,
        OutOfScreen
    }

    /// <summary>
    /// Alive: in the fight. Zombie: the dying sequence has started. Dead: it has died.
    /// Active is the name the carrier and its weapon use for the living state.
    /// </summary>
    public enum EntityVitalityStatus
    {
        Alive,
        Active = Alive,
        Zombie,
        Dead
    }

    public enum Side
    {
        Player,
        Enemy
    }

    public enum ChangeAnimalType
    {
        Sheep
    }

    public delegate void DamageMitigator(BattleEntity entity, ref int damage, BattleEntity fromEntity, DamageSourceType sourceType);
    public delegate void DamageTaken(BattleEntity entity, int damage, BattleEntity fromEntity, DamageSourceType sourceType);
    public delegate void EntityDied(BattleEntity entity, DamageSourceType reason, BattleEntity fromEntity);

    public event DamageTaken OnDamageListeners;
    public event EntityDied OnDeathListeners;

    [Header("BattleEntity")]
    public Side sidedWith = Side.Enemy;
    public int damage = 1;
    public DamageSourceType damageType = DamageSourceType.Normal;
    public int health = 1;

    public string dyingAnimation;
    public GameObject dyingParticles;

    /// <summary>
    /// Run in key order on every hit before it is applied; each may lower the damage, to zero to
    /// cancel the hit.
    /// </summary>
    public SortedDictionary<int, DamageMitigator> DamageMitigators = new SortedDictionary<int, DamageMitigator>();

    protected int damageTaken;
    protected bool changedToAnimal;
    protected float animalTimeLeft;
    protected bool disarmedBeforeAnimal;

    private Rigidbody _rb;
    private SkeletonAnimation _animationTarget;

    public EntityVitalityStatus VitalityStatus { get; protected set; }

    /// <summary>
    /// A disarmed entity deals no damage.
    /// </summary>
    public bool IsDisarmed { get; set; }

    public virtual int ActualDamage
    {
        get { return IsDisarmed ? 0 : damage; }
    }

    /// <summary>
    /// The entity credited with the damage this one deals.
    /// </summary>
    public virtual BattleEntity DamageDealer
    {
        get { return this; }
    }

    public Rigidbody rb
    {
        get
        {
            if (_rb == null)
            {
                _rb = GetComponent<Rigidbody>();
            }
            return _rb;
        }
    }

    public SkeletonAnimation AnimationTarget
    {
        get
        {
            if (_animationTarget == null)
            {
                ResetAnimationTarget();
            }
            return _animationTarget;
        }
    }

    public override void Respawn()
    {
        base.Respawn();
        WakeUp();
    }

    /// <summary>
    /// Brings the entity back to life at full health; an entity still changed into an animal gets
    /// its own look back first.
    /// </summary>
    public virtual void WakeUp()
    {
        if (changedToAnimal)
        {
            RestoreFromAnimal();
        }
        VitalityStatus = EntityVitalityStatus.Alive;
        damageTaken = 0;
    }

    public bool OnSameSide(Side side)
    {
        return sidedWith == side;
    }

    /// <summary>
    /// Runs the mitigators, then takes what is left off the health; the dying sequence starts once
    /// the damage taken since waking up reaches health. Returns whether any damage was taken.
    /// </summary>
    public virtual bool TakeDamage(int dmg, BattleEntity source, DamageSourceType sourceType, WeaponHitPosition hitPosition = null)
    {
        if (VitalityStatus != EntityVitalityStatus.Alive)
        {
            return false;
        }

        foreach (DamageMitigator mitigator in new List<DamageMitigator>(DamageMitigators.Values))
        {
            mitigator(this, ref dmg, source, sourceType);
        }
        if (dmg <= 0)
        {
            return false;
        }

        damageTaken += dmg;
        if (OnDamageListeners != null)
        {
            OnDamageListeners(this, dmg, source, sourceType);
        }
        if (damageTaken >= health)
        {
            StartDyingSequence(sourceType, source);
        }
        return true;
    }

    /// <summary>
    /// Called after this entity and an enemy entity have dealt with each other.
    /// </summary>
    public virtual void EnemyEntityEncountered(BattleEntity entity)
    {
    }

    /// <summary>
    /// This entity's weapon reached an enemy entity: the weapon's damage goes to it.
    /// </summary>
    public virtual void EnemyCollidedWithWeapon(ProxyWeapon weapon, BattleEntity entity)
    {
        entity.TakeDamage(weapon.damage, DamageDealer, damageType, new WeaponHitPosition(weapon.transform.position));
        entity.EnemyEntityEncountered(this);
    }

    /// <summary>
    /// The dying animation to play is read at once; the entity vanishes once it has played, then
    /// dies.
    /// </summary>
    public virtual void StartDyingSequence(DamageSourceType reason, BattleEntity from)
    {
        if (VitalityStatus != EntityVitalityStatus.Alive)
        {
            return;
        }
        VitalityStatus = EntityVitalityStatus.Zombie;
        SpawnDyingParticles();

        string animation = dyingAnimation;
        if (string.IsNullOrEmpty(animation) || AnimationTarget == null || !gameObject.activeInHierarchy)
        {
            ShowVisuals(false);
            Die(reason, from);
            return;
        }
        StartCoroutine(DyingSequence(animation, reason, from));
    }

    protected IEnumerator DyingSequence(string animation, DamageSourceType reason, BattleEntity from)
    {
        PlayAnimation(animation);
        while (AnimationTarget != null && AnimationTarget.IsPlaying(animation))
        {
            yield return null;
        }
        ShowVisuals(false);
        Die(reason, from);
    }

    protected void SpawnDyingParticles()
    {
        if (dyingParticles != null)
        {
            GameObject particles = Instantiate(dyingParticles);
            particles.transform.position = transform.position;
            particles.SetActive(true);
        }
    }

    public virtual void Die(DamageSourceType reason, BattleEntity from = null)
    {
        if (VitalityStatus == EntityVitalityStatus.Dead)
        {
            return;
        }
        VitalityStatus = EntityVitalityStatus.Dead;
        if (OnDeathListeners != null)
        {
            OnDeathListeners(this, reason, from);
        }
    }

    /// <summary>
    /// Shows or hides every renderer of the entity.
    /// </summary>
    public void ShowVisuals(bool show)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = show;
        }
    }

    /// <summary>
    /// Plays an animation on the first track. mixDuration and alpha only shape how it blends on
    /// screen; startTime is where it starts and endTimeRatio the part of it played before it counts
    /// as complete.
    /// </summary>
    public void PlayAnimation(string animationName, bool loop = false, float mixDuration = 0f, float alpha = 1f, float startTime = 0f, float endTimeRatio = 1f)
    {
        if (AnimationTarget == null || string.IsNullOrEmpty(animationName))
        {
            return;
        }
        Spine.TrackEntry entry = AnimationTarget.state.SetAnimation(0, animationName, loop);
        entry.time = startTime;
        entry.endTime = entry.animation.Duration * endTimeRatio;
    }

    /// <summary>
    /// Looks the skeleton up again, after CharacterChanger has swapped it.
    /// </summary>
    public void ResetAnimationTarget()
    {
        _animationTarget = GetComponentInChildren<SkeletonAnimation>(true);
    }

    /// <summary>
    /// Turns the entity into an animal for the given seconds; an animal deals no damage. Changing
    /// one that is already an animal only makes it stay one for longer.
    /// </summary>
    public void ChangeToAnimal(float duration)
    {
        if (changedToAnimal)
        {
            animalTimeLeft = Mathf.Max(animalTimeLeft, duration);
            return;
        }
        CharacterChanger.Instance.ChangeCharacterRandomWithType(this, ChangeAnimalType.Sheep, AnimationTarget.transform.position);
        changedToAnimal = true;
        animalTimeLeft = duration;
        disarmedBeforeAnimal = IsDisarmed;
        IsDisarmed = true;
        StartCoroutine(AnimalSequence());
    }

    protected IEnumerator AnimalSequence()
    {
        while (changedToAnimal && animalTimeLeft > 0f)
        {
            animalTimeLeft -= Time.deltaTime;
            yield return null;
        }
        if (changedToAnimal)
        {
            RestoreFromAnimal();
        }
    }

    protected void RestoreFromAnimal()
    {
        changedToAnimal = false;
        CharacterChanger.Instance.RestoreCharacter(this);
        IsDisarmed = disarmedBeforeAnimal;
    }

    protected virtual void OnDrawGizmos()
    {
    }

    private int skillPauses;

    /// <summary>
    /// Pauses every skill serving this entity (the actions it is served by) except the one given;
    /// pauses nest, and skills resume when the last one is released.
    /// </summary>
    public void PauseSkills(CompanionAction except)
    {
        skillPauses++;
        CompanionAction.SetPausedFor(this, true, except);
    }

    public void ResumeSkills()
    {
        if (skillPauses > 0)
        {
            skillPauses--;
        }
        if (skillPauses == 0)
        {
            CompanionAction.SetPausedFor(this, false, null);
        }
    }
}
