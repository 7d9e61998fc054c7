/*
 * Base for flying companions that stay disarmed, attract collectables chosen by a subclass filter
 * through a running collect loop, and ignore all damage.
 */
using UnityEngine;

/// <summary>
/// Companion which attracts collectables
/// </summary>
public abstract class AttractCollectablesCompanion : FlyingCompanion
{
    public AttractCollectable attractor;

    public override void StartRunning()
    {
        base.StartRunning();

        IsDisarmed = true;
        attractor.Attract = true;
        attractor.CollectableFilter = ShouldAttract;
        StartCoroutine(attractor.CollectLoop());
    }

    /// <summary>
    /// Filter the attractor calls for each candidate collectable.
    /// </summary>
    protected abstract bool ShouldAttract(Collectable collectable);


    #region 구버전코드

    public override bool TakeDamage(int dmg, BattleEntity source, DamageSourceType sourceType, WeaponHitPosition hitPosition = null)
    {
        return false;
    }

    #endregion //end of 구버전코드
}
