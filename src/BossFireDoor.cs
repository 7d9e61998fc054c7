/*
 * A trigger door that acts only on a player from another side, found on the collider or its
 * parent. Entry schedules the inherited deferred collision and shows the ground object. The first
 * hit on a battle entity sets damage to zero; Respawn hides the ground and restores damage 1.
 */
using UnityEngine;

public class BossFireDoor : ActiveBattleEntity {

	public GameObject ground;

	protected override void OnTriggerEnter (Collider coll)
	{
		PlayerCharacter player= coll.GetComponent<PlayerCharacter>();
		if (player==null && coll.transform.parent!=null)
			player = coll.transform.parent.GetComponent<PlayerCharacter>();
		if (player == null)
			return;
		if (player.OnSameSide (sidedWith))
			return;
		StartCoroutine(DeferredCollision(player, coll));
		ground.SetActive (true);
	}

	public override void Respawn ()
	{
		base.Respawn ();
		ground.SetActive (false);
		damage = 1;
	}

	public override void StartDyingSequence (BattleEntity.DamageSourceType reason, BattleEntity from)
	{
	}

	protected override void CollidedWithBattleEntity (BattleEntity ent, Collider coll)
	{
		base.CollidedWithBattleEntity (ent, coll);
		damage = 0;
	}
}
