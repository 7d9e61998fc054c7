/*
 * Picks up the player, carries them forward and upward, then drops them. Activate counts requests,
 * and only the call that raises the count from zero to one starts CarrierRoutine. That routine
 * waits for the player to be free, flies in from startingOffset, parents the player to carrierNode
 * and runs Carry until Deactivate brings the count back to zero. Carry raises the player target's
 * temporary speed modifier while carrying and removes the same total afterwards. The drop bounces
 * the player, destroys enemies in the landing area and flies the carrier off by endingOffset. Only
 * then are invincibility and the carry reservation lifted.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



public class Carrier : MonoBehaviour {
	public Vector3 startingOffset = new Vector3 (10f, 0f, 10f);
	public Vector3 endingOffset = new Vector3 (-50f, 0f, 40f);
	public Vector3 bounceFromCarrierForce = new Vector3 (0, 25, 0);

	public float arrivalTime= 1f;
	public float departTime = 0.2f;
	public float flightAcceleration = 1f;
	public float height = 20f;
	public float carrySpeed = 2f;
	public float landingAreaDamageRadius = 20f;
	public Vector3 landingAreaDamageOffset = new Vector3 (-20f, -3f, 0f);
	public GameObject visualsParent;

	/// <summary>
	/// When set, visuals stay hidden during the fly-in and from the drop on; they are shown at
	/// pickup and hidden at the routine's end either way.
	/// </summary>
	public bool hideCarrierBeforeGetPlayerAndAfterDropPlayer;

	public GameObject carrierNode;
	protected SkeletonAnimation animationTarget;
	public string flyAnimationName;
	public string carryAnimationName;
	public string carryAnimationAfterDeadName;

	protected float extraPlayerPowerupDuration = 0.5f;

	[FMODUnity.EventRef()]
	public string carryingAudio;
	[FMODUnity.EventRef()]
	public string activeAudio;
	[FMODUnity.EventRef()]
	public string deactiveAudio;


	/// <summary>
	/// Lower bound for the starting carry speed; Carry starts at the larger of this and the
	/// player's run speed.
	/// </summary>
	public float baseSpeed;
	/// <summary>
	/// Running total of the speed modifiers Carry has added, taken back in one call when carrying
	/// ends.
	/// </summary>
	protected float addSpeed;

	public event System.Action OnPlayerCarried;

	public bool AllowPlayerBeingDead{
		get;
		set;
	}
	public bool IsBeingActive{
		get;
		private set;
	}
	public bool IsCarrying{
		get{ return carrying > 0;}
	}
	public bool settedCustomizations{ 
		get;
		set; 
	}
	private bool haveSetCustomizations{ 
		get;
		set; 
	}
	/// <summary>
	/// Count of Activate calls not yet matched by Deactivate; Carry keeps running while it is above
	/// zero.
	/// </summary>
	protected int carrying = 0;
	protected Transform oldParent = null;

	AttractCollectable _attracter;
	/// <summary>
	/// Looked up on first use and cached; every use is null-checked because the component may be
	/// absent.
	/// </summary>
	AttractCollectable attracter{ get{ if (_attracter == null) {
				_attracter = GetComponent<AttractCollectable> ();
			}
			return _attracter;}
	}

	void Start(){
		if (attracter != null) {
			// While carrying, only resources marked attractable are pulled in.
			attracter.CollectableFilter = delegate(Collectable collectable) {
				CollectableResource resource = collectable as CollectableResource;
				return resource != null && resource.attractable;
			};
		}
	}

	public virtual void Activate(){
		carrying++;
		BoostablePlayerCharacter player = SceneSingletonRequireExisting<IngameController>.Instance.Player;
		// Setup runs only when the count goes from zero to one; further activations only extend
		// the carry.
		if (carrying == 1) {
			if (animationTarget == null) {
				animationTarget= Utility.TryGetComponent_InObjAndChildren<SkeletonAnimation> (this.gameObject);
			}
			// Customization boosters are applied to this carrier at most once over its lifetime.
			if (!haveSetCustomizations) {
				haveSetCustomizations = true;
				for (int i = 0; i < player.customizationBoosters.Count; i++) {
					player.customizationBoosters[i].setUpCustomization (this.gameObject);
				}
			}
			if (player.isTrappedBySpiderNet)
			{
				player.ReleasePlayerBySpiderNet();
			}
			player.PauseSkills (null);
			if (hideCarrierBeforeGetPlayerAndAfterDropPlayer) {
				visualsParent.SetActive (false);
			}
			StartCoroutine (CarrierRoutine (player));

			if (attracter != null) {
				attracter.Attract = true;

				StartCoroutine (attracter.CollectLoop ());
			}
		}
	}
	public virtual void Deactivate(bool forceDeactivate=false){
		// A forced deactivation clears every outstanding activation at once, which ends Carry on
		// its next frame.
		if (forceDeactivate) {
			SceneSingletonRequireExisting<IngameController>.Instance.Player.ResumeSkills ();
			carrying = 0;
		}
		else{
			// Otherwise the count drops by one, never below zero, and skills resume once it
			// reaches zero.
			carrying = Mathf.Max (0, carrying - 1);
			if(carrying<=0)
				SceneSingletonRequireExisting<IngameController>.Instance.Player.ResumeSkills ();
		}
	}
	protected IEnumerator CarrierRoutine(PlayerCharacter cha){

		if (cha.VitalityStatus != BattleEntity.EntityVitalityStatus.Active && !AllowPlayerBeingDead)
			yield break;

		// Waits for any other carrier to let go of the player; if every activation was cancelled
		// meanwhile, the routine gives up and stops attracting.
		while (cha.IsCarringOrReservedForCarring) {
			yield return null;
		}
		if (carrying <= 0) {
			if (attracter != null) {
				attracter.Attract = false;
			}
			yield break;
		}

		//play sound
		SoundManager<GameSoundManager>.instance.PlaySoundOnce (activeAudio);

		//prepare player
		cha.IsReservedForCarrying = true;
		// The reservation holds other carriers' routines in their wait loop until this one frees
		// it after flying away.
		cha.ForceUnmount ();

		//prepare carrier:
		IsBeingActive = true;
		// The start point is the player target's local position plus startingOffset, assigned as
		// this carrier's local position.
		transform.localPosition = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.transform.localPosition+ startingOffset;
		SetAnimation (flyAnimationName);

		if (!string.IsNullOrEmpty (carryingAudio)) {
			SoundManager<GameSoundManager>.instance.PlayLoopSounds (carryingAudio);
		}


		// start flying; giving up here frees the reservation made above and stops the sound and attraction
		if (cha.VitalityStatus != BattleEntity.EntityVitalityStatus.Active && !AllowPlayerBeingDead) {
			cha.IsReservedForCarrying = false;
			SoundManager<GameSoundManager>.instance.StopSound (carryingAudio);
			IsBeingActive = false;
			if (attracter != null) {
				attracter.Attract = false;
			}
			yield break;
		}

		// The player stays invincible from here until this carrier has flown away after the drop.
		cha.Invincible = true;

		SceneSingletonRequireExisting<IngameController>.Instance.currentActiveCarrier = this;

		// With no arrival time, the carrier snaps onto the player instead of interpolating.
		if (arrivalTime > 0)
			yield return StartCoroutine (FlyCarrierToTarget (cha.transform, arrivalTime));
		else
			transform.position = cha.transform.position;

		//finish fly
		visualsParent.SetActive (true);
		// The player is flagged as carried before being reparented under carrierNode.
		cha.MakeCharacterCarried (true);
		MakeCarrierParent (cha);
		if (AllowPlayerBeingDead && !string.IsNullOrEmpty (carryAnimationAfterDeadName)) {
			SetAnimation (carryAnimationAfterDeadName);
		} else {
			SetAnimation (carryAnimationName);
		}
		if (OnPlayerCarried != null)
			OnPlayerCarried ();

		//begin carrying
		yield return StartCoroutine (Carry ());

		//end carrying , begin far away
		RemoveCarrierFromParent (cha);
		SetAnimation (flyAnimationName);
		if (attracter != null) {
			attracter.Attract = false;
		}
		cha.MakeCharacterCarried (false);
		DestroyObjectsOnLandArea (cha);
		cha.Bounce (bounceFromCarrierForce);
		// Gap filling is active only from the drop until the fly-away has finished.
		SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.ActivateFillGaps ();
		if (hideCarrierBeforeGetPlayerAndAfterDropPlayer) {
			visualsParent.SetActive (false);
		}

		SoundManager<GameSoundManager>.instance.PlaySoundOnce (deactiveAudio);

		yield return StartCoroutine (FlyAway ());
		cha.Invincible = false;
		SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.DeactivateFillGaps ();
		// Freed only after the fly-away, so another carrier's routine cannot start while this one
		// is still leaving.
		cha.IsReservedForCarrying = false;
		// A player left as a zombie gets its end-boost sequence once the carry is over.
		if (cha.VitalityStatus == BattleEntity.EntityVitalityStatus.Zombie) {
			cha.DoEndBoostSequence (cha.endBoostFromCarrier);
		}

		visualsParent.SetActive (false);
		IsBeingActive = false;
	}
	protected IEnumerator FlyAway(){
		Vector3 start = this.transform.localPosition;
		Vector3 destination = start + endingOffset;
		float t = 0;
		// Rate per second: departTime 0.2 gives 5, so t runs from 0 to 1 in about 0.2 seconds; the
		// last position set is the one with t not above 1, without a final snap to the
		// destination.
		float add = 1 / departTime;
		while (t <= 1) {

			this.transform.localPosition = start * (1 - t) + destination * t;
			t += Time.deltaTime * add;
			yield return new WaitForEndOfFrame ();
		}

		if (!string.IsNullOrEmpty (carryingAudio)) {
			SoundManager<GameSoundManager>.instance.StopSound (carryingAudio);
		}
	}
	protected IEnumerator FlyCarrierToTarget(Transform target, float time){
		Vector3 originalPosition = this.transform.localPosition;
		float t = 0;
		// The step rate comes from arrivalTime, e.g. 1 second gives one unit of t per second;
		// after the loop the carrier snaps to the target's world position.
		float addition = 1 / arrivalTime;
		while (t <= 1) {
			this.transform.localPosition = originalPosition * (1 - t) + target.localPosition * t;
			t += Time.deltaTime * addition;
			yield return null;
		}
		this.transform.position = target.position;
	}
	protected IEnumerator Carry () {
		PlayerTarget playerTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget;
		// Speed starts at the higher of the run speed and baseSpeed and grows by
		// flightAcceleration per second up to carrySpeed, e.g. 10 with acceleration 4 and dt 0.5
		// becomes 12.
		float currentSpeed = Mathf.Max (playerTarget.CurrentRunSpeedInSeconds,baseSpeed);
		addSpeed = 0;
		while (carrying > 0) {
			if (currentSpeed < carrySpeed) {
				currentSpeed = Mathf.Min (currentSpeed + flightAcceleration * Time.deltaTime, carrySpeed);
			}
			float runSpeed = playerTarget.CurrentRunSpeedInSeconds;
			// speedMod is what remains of currentSpeed after the run speed and the current
			// temporary modifier, e.g. 12 − 10 − 1 = 1; each amount added is also summed into
			// addSpeed.
			float speedMod = currentSpeed - runSpeed - playerTarget.GetTemporarySpeedModifier ();
			addSpeed += speedMod;
			playerTarget.AddTemporarySpeedModifier (speedMod);
			Vector3 position = transform.position;
			position.x += CalculateMoveX (playerTarget) * Time.deltaTime;
			// Height rises at currentSpeed per second and is capped at height, e.g. y 19.5 with
			// speed 12 and dt 0.1 gives 20, not 20.7.
			position.y = Mathf.Min (height, position.y + currentSpeed * Time.deltaTime);
			transform.position = position;
			yield return null;
		}
		playerTarget.AddTemporarySpeedModifier (- addSpeed);
	}

	protected float CalculateMoveX(PlayerTarget target){
		float x =target.GetTargetPosition ().x - transform.position.x;
		float speed = -target.CurrentActualMoveSpeedInSeconds;
		float maxDistance = 100f;
		// x is clamped to ±100 and turned into a factor d from −1 to 1, giving −s × (1 + 1.1 × d).
		// With actual speed s = 10, a target 50 ahead gives −4.5, one 50 behind gives −15.5, and
		// 100 ahead gives 1.
		float d = -Mathf.Clamp (x, - maxDistance, maxDistance) / Mathf.Abs (maxDistance);
		speed += speed * 1.1f * d;
		return speed;
	}
	protected void MakeCarrierParent(PlayerCharacter cha){
		oldParent = cha.transform.parent;
		// The previous parent is kept for RemoveCarrierFromParent; the player sits at
		// carrierNode's origin with its own visuals hidden while carried.
		cha.transform.parent = carrierNode.transform;
		cha.transform.localPosition = Vector3.zero;
		cha.heroVisuals.SetActive (false);
	}
	protected void RemoveCarrierFromParent(PlayerCharacter cha){
		cha.transform.parent = oldParent;
		cha.heroVisuals.SetActive (true);
	}

	protected void SetAnimation(string name){
		// Loops the named animation on track 0; animationTarget is first looked up in Activate, so
		// this relies on Activate having run.
		animationTarget.state.SetAnimation (0, name, true);
	}
	protected void DestroyObjectsOnLandArea(PlayerCharacter cha){
		// The damage sphere is centred on the carrier plus landingAreaDamageOffset, the same
		// sphere OnDrawGizmos draws in red.
		UtilityFunctions.DestroyEnemiesAroundArea(cha, this.transform.position + landingAreaDamageOffset, landingAreaDamageRadius);
	}
	void OnDrawGizmos () {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position + landingAreaDamageOffset, landingAreaDamageRadius);
	}
}
