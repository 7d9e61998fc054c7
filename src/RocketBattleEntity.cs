/*
 * Moves a projectile that starts displaced by offset from its placed position and flies back along
 * -offset, timed to reach that position when the player does. WakeUp resets its state and
 * subscribes to the target's death. FixedUpdate plays the wake-up sound once, then waits for the
 * player target to come within activationDistance. After that it toggles a looped sound as the
 * rocket crosses the horizontal screen edges and moves the rigidbody by the per-step speed from
 * CalculateSpeed. Dying, directly or through the player's death, unsubscribes and stops the loop.
 */
using UnityEngine;

public class RocketBattleEntity : ActiveBattleEntity {
    
    [Header("RocketBattleEntity")]
    public Vector3 offset = new Vector3(-100, 0, 0);
	public GameObject playerAttachNode;
	public ScreenBorderIndicator indicator;	

	public float activationDistance = 100;

	[FMODUnity.EventRef]
	public string projectileWakeUpAudio;
	[FMODUnity.EventRef]
	public string projectileVisibleAudio;

	protected bool startingPositionTracked;
	protected Vector3 relativeStartingPosition;
	protected Vector3 direction;
	protected bool alreadyKilledPlayer;

	protected float speed;	
	protected float targetSpeedWhenCalculatedInSeconds;

	protected bool isVisible;
	protected bool hasBeenActivated;

	public override void WakeUp()
	{
		base.WakeUp();

		// A rocket woken while the target is being carried is removed at once instead of being
		// armed.
		if(target.CurrentState == OwnSideRunningBattleEntity.CharacterState.Carried) {
			ForceDespawn();
			return;
		}

		alreadyKilledPlayer = false;
		weaponUsed = false;

		speed = 0;
		targetSpeedWhenCalculatedInSeconds = 0;

		relativeStartingPosition = transform.localPosition;
		// With the default offset (-100, 0, 0), the rocket starts 100 units lower in local x and
		// direction is (1, 0, 0), pointing back to its placed position.
		direction = -offset.normalized;
		transform.localPosition = relativeStartingPosition + offset;

		if(indicator != null) {
			indicator.Reset();
		}

		isVisible = false;
		hasBeenActivated = false;

		// Unsubscribed in StartDyingSequence; removing before adding keeps a single handler when it
		// wakes again without having died.
		target.OnDeathListeners -= PlayerDied;
		target.OnDeathListeners += PlayerDied;
	}

    /// <summary>
    /// Any death of the target removes the rocket too, reported as OutOfScreen.
    /// </summary>
    protected void PlayerDied(BattleEntity entity, BattleEntity.DamageSourceType reason, BattleEntity battleEntity)
	{
		StartDyingSequence(BattleEntity.DamageSourceType.OutOfScreen, null);
	}

    protected virtual void CalculateSpeed()
	{
		if(SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.Paused || target == null)
			return;

		float targetCurrentSpeedInSeconds = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.CurrentActualMoveSpeedInSeconds;
		// Recomputes only when the player's speed has changed since the last result and is
		// non-zero, which also keeps the division below from using zero.
		if(Mathf.Abs(targetSpeedWhenCalculatedInSeconds - targetCurrentSpeedInSeconds) <= float.Epsilon || Mathf.Approximately(0, targetCurrentSpeedInSeconds))
			return;

			Vector3 localTargetPosition = target.transform.position;
			localTargetPosition = transform.parent.InverseTransformPoint(localTargetPosition);
		Vector3 targetDirection = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.direction;

		float playerSpeedInSeconds = targetCurrentSpeedInSeconds;
		Vector3 localRocketFlightPath = relativeStartingPosition + offset;

		Vector3 playerToRocketStartingPosition = relativeStartingPosition - localTargetPosition;

		// Keeps only the part of the gap that lies along the player's running direction.
		playerToRocketStartingPosition = Vector3.Dot(playerToRocketStartingPosition, targetDirection) * targetDirection;

		float playerToRocketStartingDistance = playerToRocketStartingPosition.magnitude;

		float playerTimeForFlight = (playerToRocketStartingDistance / playerSpeedInSeconds);

		// Trace: offset length 100, player 50 units from the start along its direction at 10
		// units/s gives playerTimeForFlight 5 s; the projected path is -offset, length 100, and
		// because direction is unit length playerSpeedInSeconds becomes 5, so speed is 20 units/s.
		Vector3 rocketFlightPath = relativeStartingPosition - localRocketFlightPath;
		rocketFlightPath = Vector3.Dot(rocketFlightPath, direction) * direction;

		playerSpeedInSeconds = (direction * playerTimeForFlight).magnitude;

		playerToRocketStartingDistance = rocketFlightPath.magnitude;

		speed = playerToRocketStartingDistance / playerSpeedInSeconds;

		// Converts to distance per physics step, since FixedUpdate adds direction * speed once per
		// step; 20 units/s at a 0.02 s step is 0.4.
		speed *= Time.fixedDeltaTime;
		targetSpeedWhenCalculatedInSeconds = targetCurrentSpeedInSeconds;
	}

    public override void StartDyingSequence(BattleEntity.DamageSourceType reason, BattleEntity from)
	{
		base.StartDyingSequence(reason, from);

		target.OnDeathListeners -= PlayerDied;

		RocketVisibilityChanged(false);
	}

    protected virtual void FixedUpdate () {
		if(VitalityStatus != ActiveVitalityStatus.Alive)
			return;

		Vector3 targetPosition = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.GetTargetPosition();
		if(!hasBeenActivated) {
			hasBeenActivated = true;
			RocketActivated();
		}
		if((transform.position - targetPosition).sqrMagnitude > activationDistance * activationDistance)
			return;

		Vector3 viewportPos = Camera.main.WorldToViewportPoint(transform.position);

		// Speed is recalculated only while the rocket is horizontally off screen; once visible it
		// keeps the last value.
		if(viewportPos.x < 0 || viewportPos.x > 1) {
			if(isVisible) {
				RocketVisibilityChanged(false);
				isVisible = false;
			}

			CalculateSpeed();
		}
		else if(!isVisible) {
			RocketVisibilityChanged(true);
			isVisible = true;
		}

		// Until CalculateSpeed has produced a value the rocket stays still.
		if(Mathf.Abs(speed) < float.Epsilon) {
			return;
		}

		Vector3 newPosition = transform.position + direction * speed;
		rb.MovePosition(newPosition);
	}

	protected void RocketActivated() {
		SoundManager<GameSoundManager>.instance.PlaySoundOnce(projectileWakeUpAudio);
	}

	protected void RocketVisibilityChanged(bool visible) {
		if(visible) {
			SoundManager<GameSoundManager>.instance.PlayLoopSounds(projectileVisibleAudio);
		}
		else {
			SoundManager<GameSoundManager>.instance.StopSound(projectileVisibleAudio);
		}
	}
}
