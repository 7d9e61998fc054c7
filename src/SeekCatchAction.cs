/*
 * Seek attack variant that catches a regular enemy instead of striking it. It ignores the boss and
 * skips buildings, charges to the target, damages it, and turns a clone of the target into a
 * player-side projectile thrown by physics. The projectile flies toward the boss hit position in
 * boss battles and along flyDir otherwise. It is despawned once it has moved flyDistance from
 * where the target stood, while the saver retreats to its starting height without waiting for the
 * throw.
 */
using System.Collections;
using UnityEngine;

public class SeekCatchAction : SeekAttackAction
{
    /// <summary>
    /// Size of the impulse given to the thrown clone.
    /// </summary>
    public float flySpeed;
    public bool flyFinish;
    /// <summary>
    /// Distance from the caught target's position at which the thrown clone is despawned.
    /// </summary>
    public float flyDistance;
    /// <summary>
    /// Throw direction outside boss battles; it is normalized, so a zero vector adds no force.
    /// </summary>
    public Vector3 flyDir = new Vector3(0, 0, 0);
    protected override IEnumerator Attack()
    {
        attackTarget = null;
        attackTarget = TryToFindAttackTarget();
        flyFinish = false;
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
        float heightToReturnTo = transform.position.y;
        if (!string.IsNullOrEmpty(BeforeAttackAnimation))
        {
            // play beforeAttackAnim
            owner.PlayAnimation(BeforeAttackAnimation, false, 0.3f, 1f, 0f, 1f);
            while (owner.AnimationTarget.IsPlaying(BeforeAttackAnimation))
            {
                yield return null;
            }
        }
        float dist = (attackTarget.transform.position - transform.position).magnitude;
        owner.PlayAnimation(ChargingAnimation, true, 0.3f, 1f, 0f);
        // Same rate rule as the base, attackSpeed divided by distance, with no boss offset.
        yield return StartCoroutine(UtilityFunctions.MoveToPosition(transform, transform.position, attackTarget.transform, attackSpeed / dist, Vector3.zero));
        // The catch runs alongside the retreat below rather than before it.
        StartCoroutine(CatchTarget());


        if (AfterActionAnimationCleanupHandler != null) AfterActionAnimationCleanupHandler();

        if (isPaused)
        {
            CleanupAfterInterrupt();
            yield break;
        }

        Transform pTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.targetTransform;
        yield return StartCoroutine(
            UtilityFunctions.MoveToPositionIgnoringZ(transform, transform.position,
                pTarget, 1f / retreatTime, Vector2.up * (heightToReturnTo - pTarget.position.y))
        );
        IsActionOverridingMovement = false;
    }

    /// <summary>
    /// Applies attributes[2], truncated to int, as damage using the target's own DamageDealer and
    /// damageType, then reports this object's BattleEntity as encountered. Unlike the base method,
    /// this has no disarm check and raises no event.
    /// </summary>
    protected override void DoDamage(BattleEntity attackTarget)
    {
        attackTarget.TakeDamage((int)attributes[2], attackTarget.DamageDealer, attackTarget.damageType, null);
        attackTarget.EnemyEntityEncountered(this.GetComponent<BattleEntity>());
    }

    protected IEnumerator CatchTarget()
    {
        // Where the target stood; the flight distance is measured from here.
        Vector3 oldPos = attackTarget.transform.position;
        // Instantiate on a component clones the whole GameObject, and the copy becomes the
        // projectile.
        ActiveBattleEntity bulletEntity = Instantiate(attackTarget) as ActiveBattleEntity;
        string targetDyingAnimation = attackTarget.dyingAnimation;
        // The dying animation is blank while the damage is applied and is restored right after.
        attackTarget.dyingAnimation = null;
        //生成むしプレイヤーアニメーション

        StartCoroutine(BaseAttack());
        DoDamage(attackTarget);
        attackTarget.dyingAnimation = targetDyingAnimation;
        GameObject bulletObj = bulletEntity.gameObject;
        // Removes only the cloned ActiveBattleEntity component; its GameObject stays as the
        // projectile.
        Destroy(bulletEntity);
        //生成したプレイヤーに衝突判定追加
        DirectHitWeapon bulletWeapon = bulletObj.AddComponent<DirectHitWeapon>();
        // Fixed damage of 300 on the player side; the projectile vanishes when it hits an enemy
        // but not on other collisions.
        bulletWeapon.damage = 300;
        bulletWeapon.dyingParticles = bulletEntity.dyingParticles;
        bulletWeapon.entityType = bulletEntity.entityType;
        bulletWeapon.disappearOnEnemyHit = true;
        bulletWeapon.disappearOnCollision = false;
        bulletWeapon.sidedWith = BattleEntity.Side.Player;

        //攻撃側と被攻撃側のレイヤー変更
        bulletObj.transform.parent = attackTarget.transform.parent;
        // Scale is copied while the clone is under the target's parent; reparenting then keeps its
        // world scale.
        bulletObj.transform.localScale = attackTarget.transform.localScale;
        bulletObj.transform.parent = transform.parent;
        bulletObj.transform.position = attackTarget.transform.position + new Vector3(0, 1, 0);
        // The clone and all its children, inactive ones included, move to the PlayerWeapon layer.
        bulletObj.gameObject.layer = LayerMask.NameToLayer("PlayerWeapon");
        foreach (Transform trans in bulletObj.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = LayerMask.NameToLayer("PlayerWeapon");
        }
        bulletWeapon.Respawn();

        Rigidbody entityRigidbody = bulletObj.GetComponent<Rigidbody>();
        if (entityRigidbody == null)
            entityRigidbody = bulletObj.AddComponent<Rigidbody>();
        // The body is locked to the XY plane and spins only around Z; the impulse torque starts
        // that spin.
        entityRigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        entityRigidbody.isKinematic = false;
        entityRigidbody.useGravity = true;
        entityRigidbody.mass = 1f;
        entityRigidbody.velocity = Vector3.zero;
        entityRigidbody.AddTorque(new Vector3(0, 0, 10), ForceMode.Impulse);

        // In boss battles the impulse aims at the boss hit position; e.g. flySpeed 20 gives an
        // impulse of size 20 in that direction.
        if (SceneSingletonRequireExisting<IngameController>.Instance.isBossBattle)
        {
            Vector3 bossHitDirection = (SceneSingletonRequireExisting<IngameController>.Instance.BossInstance.HitPosition - bulletEntity.transform.position).normalized;
            Vector3 bossHitForce = bossHitDirection * flySpeed;
            entityRigidbody.AddForce(bossHitForce, ForceMode.Impulse);
        }
        else if (!SceneSingletonRequireExisting<IngameController>.Instance.isBossBattle)
        {
            Vector3 dir = flyDir.normalized;
            entityRigidbody.AddForce(dir * flySpeed, ForceMode.Impulse);
        }

        // Polls once per frame until the clone is flyDistance from the original spot, then
        // despawns it.
        while ((Vector3.Distance(bulletObj.transform.position, oldPos) < flyDistance))
        {
            yield return new WaitForEndOfFrame();
        }
        bulletWeapon.Despawned();
        yield return null;
    }

    protected override BattleEntity TryToFindAttackTarget()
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
            if (battleEntity.VitalityStatus != BattleEntity.EntityVitalityStatus.Alive || battleEntity.OnSameSide(owner.sidedWith)
                || battleEntity.entityType == ActiveBattleEntity.EntityType.Building)
            {
                continue;
            }
            return battleEntity;
        }
        return null;
    }


    /// <summary>
    /// Plays attackAudio. When attackAnimation is set, it plays it once, waits while it plays if an
    /// animation target exists, then runs the cleanup handler.
    /// </summary>
    protected virtual IEnumerator BaseAttack()
    {
        SoundManager<GameSoundManager>.instance.PlaySoundOnce(attackAudio);
        string animation = string.IsNullOrEmpty(attackAnimation) ? null : attackAnimation;
        if (animation != null)
        {
            owner.PlayAnimation(animation, false, 0.3f, 1f, 0f);
            if (owner.AnimationTarget != null)
            {
                while (owner.AnimationTarget.IsPlaying(animation))
                {
                    yield return null;
                }
            }
            if (AfterActionAnimationCleanupHandler != null) AfterActionAnimationCleanupHandler();
        }
    }
}
