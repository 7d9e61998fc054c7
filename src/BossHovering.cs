/*
 * On respawn, a coroutine plays the respawn animation, polls each frame until it stops playing,
 * then starts the idle animation.
 */
using UnityEngine;
using System.Collections;

public class BossHovering : ActiveBattleEntity {
	public string RespawnAnimation;
	public string IdleAnimation;

	public override void Respawn ()
	{
		base.Respawn ();
		StartCoroutine (RespawnAnimationSequence ());
	}
	protected IEnumerator RespawnAnimationSequence(){
		this.PlayAnimation (RespawnAnimation, false, 0.3f, 1, 0, 1);
		while (this.AnimationTarget.IsPlaying (RespawnAnimation))
			yield return null;
		this.PlayAnimation (IdleAnimation, true, 0.3f, 1, 0, 1);
	}
}
