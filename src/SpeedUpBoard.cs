/*
 * When a collider on a PlayerCharacter, or on one of its children, enters this trigger, tells the
 * in-game controller that the speed-up transition is done.
 */
using UnityEngine;

public class speedUpBoard : MonoBehaviour {
	public void OnTriggerEnter(Collider coll){
		PlayerCharacter player = coll.GetComponentInParent<PlayerCharacter>();
		if (player == null) {
			return;
		}
		SceneSingletonRequireExisting<IngameController>.Instance.SpeedupTransitionDone();
	}
}
