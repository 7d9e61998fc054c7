using UnityEngine;

public class FaceTrajectoryScript : MonoBehaviour 
{
	public float differenceThreshold = 0.1f;
	public Vector3 referenceDirection = Vector3.left;

	private Vector3 previousPosition = Vector3.zero;

	void Start()
	{
		// Squared once so Update can compare against sqrMagnitude without a square root; e.g. 0.1
		// becomes 0.01.
		differenceThreshold *= differenceThreshold;
		
		previousPosition = transform.position;
	}

	void Update()
	{
		///Not enough movement to react.
		if((transform.position - previousPosition).sqrMagnitude < differenceThreshold)
			return;

		///The moement vec.
		Vector3 curDirection = (transform.position - previousPosition).normalized;
		///Angle to rotate the reference vec.
		float angle = Vector3.Angle(referenceDirection, curDirection);

		///Create the rot.
		if (Mathf.Approximately(angle, 0))
		{
			// No rotation when movement already points along referenceDirection.
			transform.rotation = Quaternion.identity;
		}
		else
		{
			// The cross product is zero when movement is exactly opposite; the half turn is then
			// made about an axis square to the reference (z for a reference in the x-y plane).
			Vector3 axis = Vector3.Cross(referenceDirection, curDirection);
			if (axis == Vector3.zero)
				axis = Vector3.Cross(referenceDirection, Mathf.Abs(referenceDirection.y) < Mathf.Abs(referenceDirection.x) ? Vector3.up : Vector3.right);
			transform.rotation = Quaternion.AngleAxis(angle, axis);
		}

		///Remember this for the next comparison.
		previousPosition = transform.position;

	}
}
