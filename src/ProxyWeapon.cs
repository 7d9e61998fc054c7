using System.Collections;
using UnityEngine;

/// <summary>
/// A collider that is a battle entity's weapon: an enemy entity it touches is handed, at the end of
/// the frame, to the entity it belongs to, which deals the weapon's damage.
/// </summary>
public class ProxyWeapon : MonoBehaviour
{
    public int damage = 1;

    private BattleEntity _owner;

    protected BattleEntity owner
    {
        get
        {
            if (_owner == null)
            {
                _owner = GetComponentInParent<BattleEntity>();
            }
            return _owner;
        }
    }

    protected virtual void OnTriggerEnter(Collider coll)
    {
        StartCoroutine(EnemyCollidedWithWeaponSequence(coll));
    }

    protected virtual IEnumerator EnemyCollidedWithWeaponSequence(Collider coll)
    {
        BattleEntity e = GetInteractableBattleEntity(coll);
        yield return new WaitForEndOfFrame();
        if (e != null && owner != null)
        {
            owner.EnemyCollidedWithWeapon(this, e);
        }
    }

    /// <summary>
    /// The living entity of the collider (or of its parent) when it is not on the owner's side.
    /// </summary>
    protected virtual BattleEntity GetInteractableBattleEntity(Collider coll)
    {
        BattleEntity enemy = coll.GetComponent<BattleEntity>();
        if (enemy == null && coll.transform.parent != null)
        {
            enemy = coll.transform.parent.GetComponent<BattleEntity>();
        }
        if (enemy != null && owner != null && enemy.VitalityStatus == BattleEntity.EntityVitalityStatus.Alive && !enemy.OnSameSide(owner.sidedWith))
        {
            return enemy;
        }
        return null;
    }
}
