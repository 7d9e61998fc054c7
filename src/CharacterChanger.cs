/*
 * Swaps an entity's Spine skeleton for an animal copy and later swaps it back. The original is
 * moved under this object, deactivated and kept in a dictionary keyed by entity. The copy is
 * parented to the entity, after which the entity resets its animation target. For a player
 * character, the current track-0 loop flag and time carry over to the same-named clip in the other
 * skeleton, so the motion continues from the same point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterChanger : MonoBehaviour {
	/// <summary>
	/// Assigned in Start; calls made before then see null.
	/// </summary>
	public static CharacterChanger Instance;
	public List<SkeletonAnimation> playerAnimalList = new List<SkeletonAnimation>();
	public List<SkeletonAnimation> enemyAnimalList = new List<SkeletonAnimation>();
	public List<SkeletonAnimation> bossAnimalList = new List<SkeletonAnimation>();
	protected Dictionary<BattleEntity,SkeletonAnimation> originDict= new Dictionary<BattleEntity, SkeletonAnimation> ();

	void Start(){
		Instance = this;
	}

	public void ChangeCharacterWithAnimal(BattleEntity entity, SkeletonAnimation prototype, Vector3 position){
		// The copy is placed at the given world position before being parented to the entity.
		SkeletonAnimation animation = Instantiate (prototype);
		animation.transform.position = position;
		if (entity.GetComponent<PlayerCharacter> () != null) {
			string animationName = entity.AnimationTarget.AnimationName;
			if (!UtilityFunctions.IsNull (animationName)) {
				// The new track copies the old track's loop flag and time, and ends at the new
				// clip's full duration; if the other skeleton has no clip of that name, the copy
				// keeps its default animation.
				Spine.TrackEntry track = entity.AnimationTarget.state.GetCurrent (0);
				Spine.Animation target = animation.GetClip (animationName);
				if (target != null) {
					Spine.TrackEntry newTrack = new Spine.TrackEntry ();
					newTrack.animation = target;
					newTrack.loop = track.loop;
					newTrack.time = track.time;
					newTrack.endTime = target.Duration;
					animation.state.SetAnimation (0, newTrack);
				}
			}
		}
		// The time scale is copied so the copy plays at the same speed as the skeleton it
		// replaces.
		animation.state.TimeScale = entity.AnimationTarget.state.TimeScale;

		entity.AnimationTarget.transform.parent = this.transform;
		entity.AnimationTarget.gameObject.SetActive (false);
		// Only the first original is stored; a second change before a restore drops the animal
		// copy it replaces, so the restore still brings back the original.
		if (originDict.ContainsKey (entity)) {
			UnityEngine.Object.DestroyObject (entity.AnimationTarget.gameObject);
		} else {
			originDict [entity] = entity.AnimationTarget;
		}
		animation.transform.parent = entity.transform;
		animation.gameObject.layer = entity.gameObject.layer;
		entity.ResetAnimationTarget ();
	}
	public void ChangeCharacterRandomWithType(BattleEntity entity, BattleEntity.ChangeAnimalType type ,Vector3 position){
		SkeletonAnimation ani;
		// Bosses always draw from the boss list whatever their side; any side other than Player
		// uses the enemy list.
		if (entity is BossEntity) {
			ani = UtilityFunctions.GetRandomEntryFromList<SkeletonAnimation> (bossAnimalList);
		} else {
			switch (entity.sidedWith) {
			case BattleEntity.Side.Player:
				ani = UtilityFunctions.GetRandomEntryFromList<SkeletonAnimation> (playerAnimalList);
				break;
			case BattleEntity.Side.Enemy:
				ani = UtilityFunctions.GetRandomEntryFromList<SkeletonAnimation> (enemyAnimalList);
				break;
			default:
				ani = UtilityFunctions.GetRandomEntryFromList<SkeletonAnimation> (enemyAnimalList);
				break;
			}
		}
		ChangeCharacterWithAnimal (entity, ani, position);
	}
	public void RestoreCharacter(BattleEntity entity){
		// An entity that was never changed is left untouched.
		if (originDict.ContainsKey (entity)) {
			originDict [entity].gameObject.SetActive (true);
			if (entity.GetComponent<PlayerCharacter> () != null) {
				string animationName = entity.AnimationTarget.AnimationName;
				if (!UtilityFunctions.IsNull (animationName)) {
					Spine.TrackEntry track = entity.AnimationTarget.state.GetCurrent (0);
					Spine.Animation target = originDict [entity].GetClip (animationName);
					if (target != null) {
						Spine.TrackEntry newTrack = new Spine.TrackEntry ();
						newTrack.animation = target;
						newTrack.loop = track.loop;
						newTrack.time = track.time;
						newTrack.endTime = target.Duration;
						originDict [entity].state.SetAnimation (0, newTrack);
					}
				}
			}
			originDict [entity].state.TimeScale = entity.AnimationTarget.state.TimeScale;
			// The animal copy is moved under this object before being destroyed, and the original
			// returns to the entity at local position zero rather than at the position used for
			// the change.
			entity.AnimationTarget.transform.parent = this.transform;
			UnityEngine.Object.DestroyObject (entity.AnimationTarget.gameObject);
			originDict [entity].transform.parent = entity.transform;
			originDict [entity].transform.localPosition = Vector3.zero;

			entity.ResetAnimationTarget ();

			// Removing the entry lets a later change store a fresh original.
			originDict.Remove (entity);
		}
	}
}
