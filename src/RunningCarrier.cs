/*
 * Runs a carrier that picks up the player, carries it at its own speed and drops it again.
 * Activate and Deactivate count requests in carrying; the first request starts CarrierRoutine,
 * which waits until the player is free, reserves it, flies to it, parents it under carrierNode and
 * runs Carry until the count is back at zero. It then lands the player, clears nearby enemies and
 * runs off. CarrierState, true from Carry until RunAway, selects the run and jump animations.
 */
using UnityEngine;
using System.Collections;
using System;

public class RunningCarrier : RunningCompanion {
	public Vector3 startingOffset = new Vector3(10f, 0f, 10f);
	public Vector3 endingOffset = new Vector3(-50f, 0f, 40f);
	public Vector3 bounceFromCarrierForce = new Vector3(0f, 0.1f, 0f);
	public float arrivalTime = 1f;
	public float departTime = 0.2f;
	public float flightAcceleration = 1f;
	public float height = 20f;
	public float carrySpeed = 2f;
	public float landingAreaDamageRadius = 20f;
	public Vector3 landingAreaDamageOffset = new Vector3(-20f, -3f, 0f);
	public GameObject visualsParent;

	public GameObject carrierNode;

	protected SkeletonAnimation animationTarget;
	public string RunAnimationName;
	public string RunAnimationName2;

	[FMODUnity.EventRef]
	public string JumpAduio;

	[FMODUnity.EventRef]
	public string carryingAudio;

	public bool AllowPlayerBeingDead {
		get; set;
	}

	protected float addSpeed; // this is the speedmodifier that has been added

	protected int carrying;
	protected float extraPlayerPowerupDuration = 0.5f;
	public bool IsBeingActive { get; private set; }
	public bool IsCarrying {
		get {
			return carrying > 0;
		}
	}

	protected Transform oldParent;

    private bool CarrierState;

    public bool settedCustomizations { get; set; }
    private bool haveSetCustomizations
    {
        get;
        set;
    }
    private AttractCollectable attracter;

    private void Start()
    {
        attracter = GetComponent<AttractCollectable>();
        if(attracter != null)
            attracter.CollectableFilter = collectable => 
        {
            var resCollectable = collectable as CollectableResource;
            return resCollectable != null && resCollectable.attractable;
        };
    }

    public event Action OnPlayerCarried;
	public virtual void Activate() {
		carrying++;
		// Setup runs only on the step from zero to one request; later Activate calls just raise
		// the count and lengthen the carry.
		if(carrying == 1) {
			if(animationTarget == null)
				animationTarget = Utility.TryGetComponent_InObjAndChildren<SkeletonAnimation>(gameObject);
            // Customization boosters are applied once for this instance's lifetime, not on every
            // activation.
            if(!haveSetCustomizations)
            {
                haveSetCustomizations = true;

                for (int i = 0; i < SceneSingletonRequireExisting<IngameController>.Instance.Player.customizationBoosters.Count; i++)
                {
                    SceneSingletonRequireExisting<IngameController>.Instance.Player.customizationBoosters[i].setUpCustomization(gameObject);
                }
            }

            StartCoroutine(CarrierRoutine(SceneSingletonRequireExisting<IngameController>.Instance.Player));

            if(attracter != null)
            {
                attracter.Attract = true;
                StartCoroutine(attracter.CollectLoop());
            }
        }
	}

	/// <summary>
	/// A forced call drops all pending requests at once; otherwise the count never goes below zero.
	/// At zero the Carry loop ends on its next frame.
	/// </summary>
	public virtual void Deactivate(bool forceDeactivate=false) {
		if(forceDeactivate) {
			carrying = 0;
		}
		else {
			carrying = Mathf.Max(0, carrying - 1);
		}
		if(carrying <= 0 && attracter != null)
			attracter.Attract = false;
	}

	protected IEnumerator CarrierRoutine(PlayerCharacter cha) {
		if(cha.VitalityStatus != ActiveVitalityStatus.Alive && !AllowPlayerBeingDead)
			yield break;

		// Waits while the player is held or reserved by another carrier; if every request was
		// withdrawn meanwhile, gives up before reserving.
		while(cha.IsCarringOrReservedForCarring)
			yield return null;

		if(carrying <= 0)
			yield break;

		cha.IsReservedForCarrying = true;

		cha.ForceUnmount();

		IsBeingActive = true;

		transform.localPosition = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget.transform.localPosition + startingOffset;
		SetAnimation(RunAnimationName);

		if (!string.IsNullOrEmpty(carryingAudio))
		{
			SoundManager<GameSoundManager>.instance.PlayLoopSounds(carryingAudio);
		}

		visualsParent.SetActive(true);

		// Giving up here frees the reservation made above and stops the sound and visuals.
		if(cha.VitalityStatus != ActiveVitalityStatus.Alive && !AllowPlayerBeingDead) {
			cha.IsReservedForCarrying = false;
			SoundManager<GameSoundManager>.instance.StopSound(carryingAudio);
			visualsParent.SetActive(false);
			IsBeingActive = false;
			yield break;
		}

		cha.Invincible = true;

		//flyToStart
		yield return StartCoroutine(FlyCarrierToTarget(cha.transform, arrivalTime));
		cha.MakeCharacterCarried(true);

		MakeCarrierParent(cha);

		SetAnimation(RunAnimationName2);

		if(OnPlayerCarried != null)
			OnPlayerCarried();

		//Phase 1 carry player
		yield return StartCoroutine(Carry());
		RemoveCarrierFromParent(cha);
		SetAnimation(RunAnimationName);
		cha.MakeCharacterCarried(false);

        // Enemies in the landing sphere are cleared before the bounce, and the player stays
        // invincible until departTime has passed.
        DestroyObjectsOnLandArea(cha);
		cha.Bounce(bounceFromCarrierForce);

		SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.ActivateFillGaps();

		yield return new WaitForSeconds(departTime);

		cha.Invincible = false;

		SceneSingletonRequireExisting<IngameController>.Instance.gapFillController.DeactivateFillGaps();

		// The reservation is released only after the invincibility window, so no other carrier can
		// take the player earlier.
		cha.IsReservedForCarrying = false;

		yield return StartCoroutine(RunAway());

		visualsParent.SetActive(false);
		
		IsBeingActive = false;
	}

    protected IEnumerator RunAway()
    { 
        CarrierState = false;
        PlayerTarget targer = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget;
        // Waits until the player target is at least 40 units ahead in x before stopping the looped
        // audio.
        while (targer.GetTargetPosition().x - transform.position.x < 40)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!string.IsNullOrEmpty(carryingAudio))
        {
            SoundManager<GameSoundManager>.instance.StopSound(carryingAudio);
        }
    }
	#region Movement related functions
	protected IEnumerator FlyCarrierToTarget(Transform target, float time) {
		Vector3 originalPosition = transform.localPosition;

		float t = 0f;
		float addition = 1f / arrivalTime;
		// t rises by deltaTime / arrivalTime each frame, so arrivalTime 1 at 60 frames per second
		// takes about 60 frames; the last lerp usually stops short of t = 1, hence the snap to the
		// target's world position.
		while(t <= 1f) {
			transform.localPosition = (originalPosition * (1f - t)) + (target.localPosition * t);
			t += Time.deltaTime * addition;
			yield return null;
		}

		transform.position = target.position;
	}

	protected IEnumerator Carry() {
        CarrierState = true;
		PlayerTarget playerTarget = SceneSingletonRequireExisting<IngameController>.Instance.playerTarget;
		// Starts from the player's run speed and accelerates toward carrySpeed; a start above
		// carrySpeed is kept as is.
		float currentSpeed = playerTarget.CurrentRunSpeedInSeconds;

		StartRunning();

		addSpeed = 0;
		while(carrying > 0){
			// 1) The carrier is not moving, the player is running
			// 2) The carrier is moving, the player has speed modifier for powerup
			// 3) The carrier is moving, the player has no speed powerup

			if(currentSpeed < carrySpeed) {
				currentSpeed = Mathf.Min(currentSpeed + flightAcceleration * Time.deltaTime, carrySpeed);
			}

			float currentRunSpeed = playerTarget.CurrentRunSpeedInSeconds;
			// Each frame's modifier is currentSpeed minus the run speed minus the temporary
			// modifier already reported; addSpeed totals them so the call after the loop passes
			// back their negation.
			float speedModifier = currentSpeed - currentRunSpeed - playerTarget.GetTemporarySpeedModifier();
			addSpeed += speedModifier;

			playerTarget.AddTemporarySpeedModifier(speedModifier);

			yield return null;
		}
		playerTarget.AddTemporarySpeedModifier(-addSpeed);
	}

	protected float CalculateMoveX(PlayerTarget target) {
		float distance = target.GetTargetPosition().x - transform.position.x;
		float calculatedSpeed = -target.CurrentActualMoveSpeedInSeconds;
		float clampValue = 100f;
		// speedChange is the negated x gap clamped to ±100 and divided by 100. Example: player
		// speed 10 and gap 50 give -10 + (-10 × 1.1 × -0.5) = -4.5; a gap of -100 or less gives
		// -21.
		float speedChange = -Mathf.Clamp(distance, -clampValue, clampValue) / Mathf.Abs(clampValue);
		calculatedSpeed += calculatedSpeed * 1.1f * speedChange;
		return calculatedSpeed;
	}
	#endregion

	#region Player parenting related functions
	protected void MakeCarrierParent(PlayerCharacter cha) {
		oldParent = cha.transform.parent;
		cha.transform.parent = carrierNode.transform;
		cha.transform.localPosition = Vector3.zero;
		cha.heroVisuals.SetActive(false);
	}

	protected void RemoveCarrierFromParent(PlayerCharacter cha) {
		// Setting parent keeps the world position, so the player is left where the carrier dropped
		// it.
		cha.transform.parent = oldParent;
		cha.heroVisuals.SetActive(true);
	}
	#endregion

	protected void SetAnimation(string name) {
		// Loops on track 0; animationTarget is looked up in Activate, so this needs a prior
		// activation.
		animationTarget.state.SetAnimation(0, name, true);
	}

    protected void DestroyObjectsOnLandArea(PlayerCharacter cha)
    {
        UtilityFunctions.DestroyEnemiesAroundArea(cha, transform.position + landingAreaDamageOffset, landingAreaDamageRadius, false, true);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + landingAreaDamageOffset, landingAreaDamageRadius);
    }
    protected override void JumpedOnce()
    {
        SoundManager<GameSoundManager>.instance.PlaySoundOnce(JumpAduio);
        string anim;
        // CarrierState stays true from Carry through departTime until RunAway clears it.
        if (CarrierState)
        {
            anim = GetFirstJumpAnimation();
        }
        else
        {
            anim = GetSecondJumpAnimation();
        }
        if (anim != null)
            PlayAnimation(anim, false, 0.3f, 1f, 0f, 0.8f);
    }

    protected override string GetWalkAnimation()
    {

        if (CarrierState)
        {
            return RunAnimationName2;
        }
        return RunAnimationName;
    }
}
