/*
 * Uses the same speed calculation as the base rocket but scales the per-step speed by 2.5, so the
 * rocket covers its flight path in 2/5 of the time the player needs to reach the starting
 * position.
 */
using UnityEngine;

public class RocketBattleEntityForBoss : RocketBattleEntity {
	protected override void CalculateSpeed () {
		if(SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.Paused || target == null)
			return;

		float targetCurrentSpeedInSeconds = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.CurrentActualMoveSpeedInSeconds;
		// Skips work unless the player's speed changed and is non-zero, which also keeps the
		// division below from using zero.
		if(Mathf.Abs(targetSpeedWhenCalculatedInSeconds - targetCurrentSpeedInSeconds) <= float.Epsilon || Mathf.Approximately(0, targetCurrentSpeedInSeconds))
			return;

			Vector3 localTargetPosition = target.transform.position;
			localTargetPosition = transform.parent.InverseTransformPoint(localTargetPosition);
		Vector3 targetDirection = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.direction;

		float playerSpeedInSeconds = targetCurrentSpeedInSeconds;
		Vector3 localRocketFlightPath = relativeStartingPosition + offset;

		Vector3 playerToRocketStartingPosition = relativeStartingPosition - localTargetPosition;

		playerToRocketStartingPosition = Vector3.Dot(playerToRocketStartingPosition, targetDirection) * targetDirection;

		float playerToRocketStartingDistance = playerToRocketStartingPosition.magnitude;

		float playerTimeForFlight = (playerToRocketStartingDistance / playerSpeedInSeconds);

		Vector3 rocketFlightPath = relativeStartingPosition - localRocketFlightPath;
		rocketFlightPath = Vector3.Dot(rocketFlightPath, direction) * direction;

		playerSpeedInSeconds = (direction * playerTimeForFlight).magnitude;

		playerToRocketStartingDistance = rocketFlightPath.magnitude;

		speed = playerToRocketStartingDistance / playerSpeedInSeconds;

		// Example: if the player needs 5 s, the base rocket arrives after 5 s and this one after 2
		// s, while the player still has 3 s to run.
		speed *= Time.fixedDeltaTime * 2.5f;
		targetSpeedWhenCalculatedInSeconds = targetCurrentSpeedInSeconds;
	}
}
