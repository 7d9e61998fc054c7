/*
 * Adds a decaying extra push to the base character controller: the X part shrinks toward zero by
 * acceleration per second, and the Y part falls by gravity but is floored at one frame's gravity
 * while grounded.
 */
using UnityEngine;
using System;
public class CharacterControllerModule : my_characterController {
	[System.NonSerialized]
	public Vector2 additionalForce;
	
	[Header("CharControllerComponent")]
	public float acceleration = 1f;
	public float gravity = 50f;

	public bool IsTouchingWall{
		get{ 
			return! ((CollisionFlags & CollisionFlags.Sides)== 0);
		}
	}
	public bool IsTouchingRoof{
		get{ 
			return !((CollisionFlags & CollisionFlags.Above) == 0);
		}
	}
	public virtual void UpdateAdditionalForceX(float dt){
		if (Mathf.Approximately(additionalForce.x, 0f))
			return;
		float extraXForceMagnitude = Mathf.Abs(additionalForce.x);
		// The magnitude shrinks without crossing zero, e.g. x = −5 with acceleration 1 and dt 0.5
		// becomes −4.5.
		extraXForceMagnitude = Mathf.Max(0, extraXForceMagnitude - acceleration *dt);
		additionalForce.x = Mathf.Sign(additionalForce.x) * extraXForceMagnitude;
	}

	public virtual void UpdateAdditionalForceY(float dt){
		if (isGrounded) {
			// Grounded: with gravity 50 and dt 0.02, y becomes at least −1, while an upward push
			// is kept unchanged.
			additionalForce.y = Mathf.Max(additionalForce.y, -gravity *dt);
		} else {
			additionalForce.y -= gravity * dt;
		}
	}
}
