/*
 * Moves the boss by its inherited X and Y forces scaled by the frame time, skipping the move when
 * both are zero.
 */
using UnityEngine;

public class BossMover : FollowingBattleEntityMover {
	public override void StartMoving() {
		base.StartMoving ();
		CalculateOffset ();
	}
	public void HitFly(float deltaTime){
		Vector3 force= Vector3.zero;
		force.x = GetForceX ();
		force.y = GetForceY ();
		if (force == Vector3.zero) 
			return;
		MoveCharacter(force * deltaTime);
	}
	void CalculateOffset(){
	}
}
