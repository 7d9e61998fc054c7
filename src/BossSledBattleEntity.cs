/*
 * A rocket boss that, once woken, waits until it has moved dropDistance along X, plays a drop
 * animation and then spawns a bomb copy. Its speed is recomputed only when the player's actual
 * speed changes. The new speed lets it cover its offset in the time the player needs to reach its
 * start.
 */
using System.Collections;
using UnityEngine;

public class BossSledBattleEntity : RocketBattleEntity {

	[Header("BossSled")]
	public float dropDistance = 2f;
	public Vector3 dropPositionOffset = Vector3.zero;
	public Vector3 dropForce = Vector3.zero;

	public string dropAnimation;
	public ActiveBattleEntity boomPrototype;

	private float dropPositionX;

	public override void WakeUp ()
	{
		base.WakeUp ();
		// No bomb run starts while the target is being carried; base.WakeUp has already despawned the sled.
		if (this.target.CurrentState == OwnSideRunningBattleEntity.CharacterState.Carried) {
			return;
		}
		// Fixed at wake-up: with the sled at x = 5 and dropDistance 2, the bomb sequence waits
		// until x reaches 7.
		dropPositionX = transform.position.x + dropDistance;
		StartCoroutine (DropBoomSequence ());
	}
	protected override void CalculateSpeed ()
	{
		// reference: RocketBattleEntity.cs for calculation logic of speed for rocket boss.
		if (SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.Paused || target == null)
			return;
		float targetCurrentSpeed = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.CurrentActualMoveSpeedInSeconds;
		// Nothing is recalculated while the player's speed matches the last calculation; a zero
		// speed is also skipped, which keeps the division below from dividing by zero.
		if (Mathf.Abs(targetSpeedWhenCalculatedInSeconds -targetCurrentSpeed)<=float.Epsilon || Mathf.Approximately(0f,targetCurrentSpeed))
			return;
		// reference: RocketBattleEntity.cs for calculation logic of speed for rocket boss.
		Vector3 playerPos = target.transform.position;
		// The player position is converted into the parent's local space before it is compared
		// with relativeStartingPosition.
		playerPos = transform.parent.InverseTransformPoint (playerPos);
		Vector3 playerDirection = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.direction;
		float playerSpeed = targetCurrentSpeed;

		Vector3 bossPos = relativeStartingPosition + offset;
		Vector3 playerToBossSimulated = relativeStartingPosition- playerPos;
		// Only the part of the start-to-player gap along the player's direction is kept.
		playerToBossSimulated = Vector3.Dot (playerToBossSimulated, playerDirection) * playerDirection;
		float playerToBossSimulatedDistance= playerToBossSimulated.magnitude;

		// Time the player needs to close that gap, e.g. 20 units at 10 per second gives 2 seconds.
		float simulatedTimeInSeconds = playerToBossSimulatedDistance/ playerSpeed;
		Vector3 normalOffset = relativeStartingPosition - bossPos;
		normalOffset = Vector3.Dot (normalOffset, direction) * direction;
		playerSpeed = (direction* simulatedTimeInSeconds).magnitude;
		float normalOffsetDistance = normalOffset.magnitude;
		// With a unit direction the divisor equals that time, so an offset of 6 over 2 seconds
		// gives 3, which the next line scales by fixedDeltaTime and 2.5: 3 × 0.02 × 2.5 = 0.15.
		speed = normalOffsetDistance / playerSpeed;
		speed *= Time.fixedDeltaTime * 2.5f;
		// Stored so the next call can tell whether the player's speed has changed.
		targetSpeedWhenCalculatedInSeconds = targetCurrentSpeed;
	}
	protected IEnumerator DropBoomSequence(){
		while (this.transform.position.x < dropPositionX)
			yield return null;
		PlayAnimation (dropAnimation, false, 0.3f, 1, 0, 1);
		while (AnimationTarget.IsPlaying (dropAnimation))
			yield return null;
		DropBoom ();
	}
	protected void DropBoom(){
		ActiveBattleEntity boom = Instantiate (boomPrototype);
		// The bomb is parented to the sled's parent rather than the sled, then placed at
		// dropPositionOffset, respawned and, if it has a Rigidbody, pushed once by dropForce as an
		// impulse.
		boom.transform.parent = this.transform.parent;
		boom.transform.position = this.transform.position +dropPositionOffset;
		boom.Respawn ();
		Rigidbody rb = boom.GetComponent <Rigidbody>();
		if (rb != null) {
			rb.AddForce (dropForce, ForceMode.Impulse);
		}
	}
	public override void Despawned ()
	{
		base.Despawned ();
	}
}
