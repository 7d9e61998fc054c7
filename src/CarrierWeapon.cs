/*
 * A weapon collider that damages an active entity on the collider or its parent when that entity
 * is not on the player's side. Damage is credited to the player with this weapon's sourceType. The
 * target is chosen at contact and hit at the end of that frame, and only while a player reference
 * exists.
 */
using System.Collections;
using UnityEngine;

public class CarrierWeapon : ProxyWeapon {
	public BattleEntity.DamageSourceType sourceType;

	PlayerCharacter player;
	void Start(){
		player = SceneSingletonRequireExisting<IngameController>.Instance.Player;
	}
	protected override void OnTriggerEnter (Collider coll)
	{
		StartCoroutine (EnemyCollidedWithWeaponSequence (coll));
	}
	protected override IEnumerator EnemyCollidedWithWeaponSequence (Collider coll)
	{
		BattleEntity e = GetInteractableBattleEntity (coll);
		yield return new WaitForEndOfFrame ();
		if (e != null && player!=null) {
			e.TakeDamage (this.damage, player, sourceType);
		}
	}
	protected override BattleEntity GetInteractableBattleEntity (Collider coll)
	{
		// The player is fetched here as well, in case a trigger arrives before Start has set it.
		if (player == null) {
			player = SceneSingletonRequireExisting<IngameController>.Instance.Player;
		}
		BattleEntity enemy = coll.GetComponent<BattleEntity> ();
		if (enemy == null && coll.transform.parent != null)
			enemy = coll.transform.parent.GetComponent<BattleEntity> ();

		if (enemy != null && enemy.VitalityStatus == BattleEntity.EntityVitalityStatus.Active && !enemy.OnSameSide(player.sidedWith))
			return enemy;
		return null;
	}
}
