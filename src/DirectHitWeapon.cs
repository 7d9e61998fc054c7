using UnityEngine;

/// <summary>
/// A thrown or shot weapon. Enemy entities it meets deal with it through their own contact
/// exchange, which gives them its damage; it takes no damage itself. It vanishes after hitting an
/// enemy if disappearOnEnemyHit, and on touching anything that is not an entity if
/// disappearOnCollision.
/// </summary>
public class DirectHitWeapon : BattleEntity
{
    public ActiveBattleEntity.EntityType entityType = ActiveBattleEntity.EntityType.Weapon;
    public bool disappearOnEnemyHit = true;
    public bool disappearOnCollision = false;

    public override void Respawn()
    {
        gameObject.SetActive(true);
        base.Respawn();
        ShowVisuals(true);
    }

    public override bool TakeDamage(int dmg, BattleEntity source, DamageSourceType sourceType, WeaponHitPosition hitPosition = null)
    {
        return false;
    }

    public override void EnemyEntityEncountered(BattleEntity entity)
    {
        if (disappearOnEnemyHit)
        {
            StartDyingSequence(damageType, entity);
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (!disappearOnCollision || coll.GetComponentInParent<BattleEntity>() != null)
        {
            return;
        }
        StartDyingSequence(damageType, null);
    }
}
