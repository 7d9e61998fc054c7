/*
 * Runs one in-game run. It spawns the player and an optional boss with their card boosters, starts
 * the run, measures distance, counts collected resources and turns them into a score. The run ends
 * through mission completion, boss death or a refused revive. Callers use PreInitialize (or
 * SetPlayerHero before it) and then StartGame; from then on Update drives missions, speed-up
 * checks, hundred-meter events and the smallest x the player has reached. Pausing works through
 * Time.timeScale, which the Paused flag and a counter of skill pauses share, and the waiting
 * coroutines poll that value. Final scoring runs at most once, after a screen fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngameController : SceneSingletonRequireExisting<IngameController> {
	/// <summary>
	/// Polled by WaitForReadyResurrect before a free resurrect goes ahead, and reset to false once
	/// that resurrect has been handled.
	/// </summary>
	public bool isReadyResurrect = false;
	public BoostablePlayerCharacter defaultPlayerCharacter;
	public delegate void UnhandledOfflineTransitionOccurred();
	public delegate void CollectedResourceFromWorld(IngameCollectables resourceType, int count);
	public delegate void ActiveBattleEntityDidDie(ActiveBattleEntity enemy, BattleEntity.DamageSourceType reason, BattleEntity from);
	public delegate void SpeedUpTransitionStarted(bool needSpeedUp);
	public delegate void SpeedUpOccurred();
	public delegate void RunningStarted();
	public delegate void NormalGameFlowStarted();
	public delegate void EntityRespawned(BattleEntity entity);
	public delegate void PlayerResurrect();
	public delegate void PlayerFreeResurrect();

	public event UnhandledOfflineTransitionOccurred UnhandledOfflineTransitionListeners;
	public event CollectedResourceFromWorld ResourceCollectionListeners;
	public event ActiveBattleEntityDidDie ActiveBattleEntityDiedListeners;
	public event SpeedUpTransitionStarted SpeedUpTransitionStartedListeners;
	public event SpeedUpOccurred SpeedUpListeners;
	public event RunningStarted RunningStartedListeners;
	public event NormalGameFlowStarted NormalGameFlowStartedListeners;
	public event EntityRespawned OnRespawnListeners;
	public event PlayerResurrect PlayerResurrectListeners;
	public event PlayerFreeResurrect PlayerFreeResurrectListeners;

	public SavePlayerWhenPlayerTakeDamage takeDamageSaver;
	public Transform playerSpawnNode;
	public PlayerTarget playerTarget;
	public CarrierController carrierController;
	public BoosterController boosters;
	public BoosterController bossBoosters;
	public GapFillController gapFillController;
	public IngameCameraController mainCameraController;
	public CameraVisualEffectsHandler cameraVisualEffects;
	public ParticleSystem[] onReviveParticles;

	public float gemSpawnProbabilityMultiplier = 1.0f;
	public float diamondCountMultiplier = 1.0f;
	public float additionDiamondCountMultiplier = 1.0f;
	/// <summary>
	/// Awake overwrites the inspector values of this field and of diamondScoreMultiplier with the
	/// values from GameDatas.configs.
	/// </summary>
	public float distanceScoreMultiplier = 1.0f;
	public float diamondScoreMultiplier = 1.0f;
	/// <summary>
	/// Converts raw x travel into score distance. For example, 250.3 units at 0.5 become
	/// Ceil(125.15) = 126.
	/// </summary>
	public float distanceScale=0.5f;

	/// <summary>
	/// Seconds of running between speed-ups. It is turned into a distance using the current run
	/// speed (see ResetRunningDistanceForThemeChange).
	/// </summary>
	public float speedUpTime = 20.0f;
	/// <summary>
	/// Run speed for each speed-up level. StartGame reads index 0 and later levels are clamped to
	/// the last entry, so the array needs at least one element.
	/// </summary>
	public float[] speedPerLevel;

	public Carrier currentActiveCarrier { get; set; }

	public RunTimer runTimer { get; private set; }

	public bool isBossBattle {
		get{
			return this.BossInstance != null;
		}
	}

	public BoostablePlayerCharacter Player { get; private set; }
	public PlayerController PlayerController { get; private set; }

	public float DistanceToChangeTheme { get; set; }
	public bool DisableThemeChangeAndSpeedup{ get; set; }

	/// <summary>
	/// Distance times its multiplier, plus rounded diamonds times their multiplier, plus the raw
	/// Destruction and Enemy counts. With multipliers 1 and 2, 126 distance, 70 rounded diamonds
	/// and 15 kills, the score is 126 + 140 + 15 = 281.
	/// </summary>
	public float Score {
		get {
			return this.DistanceTravelled * this.distanceScoreMultiplier +
				this.diamondScoreMultiplier * this.CalculateRoundedDiamondCount () +
				this.collectedFromLevel [IngameCollectables.Destruction] +
				this.collectedFromLevel [IngameCollectables.Enemy];
		}
	}

	/// <summary>
	/// Pauses everything in the game scene
	/// </summary>
	public bool Paused {
		get {
			return paused;
		}
		// Unpausing while a skill pause is still counted starts no sequence, so Time.timeScale
		// stays at 0 until the skill pauses are released. The run timer follows the flag in every
		// case.
		set {
			paused = value;

			// also skip skill pause if paused is going to pause or unpause the game
			if (value || !SkillPaused) 
			{
				StartCoroutine (PauseSequence (this.paused, value, this.pauseSequenceDuration));

			}
			runTimer.TogglePause (value);
		}
	}

	public ParticleSystem[] flashParticles;

	public bool isCalculateFinalScored = false;

	/// <summary>
	/// A counter, so that nested skill pauses stack. With two skills pausing, the count is 2;
	/// releasing one leaves 1 and time stays stopped; releasing the second sets 0 and time resumes.
	/// Extra releases are clamped at 0.
	/// </summary>
	public bool SkillPaused {
		get {
			return this.pausedSkill > 0;
		}
		set {
			if (value) {
				this.pausedSkill++;
			} else {
				this.pausedSkill--;
				if (this.pausedSkill < 0) {
					this.pausedSkill = 0;
				}
			}
			// While the game itself is paused, the skill counter changes but Time.timeScale is
			// left alone.
			if (!this.paused) {
				StartCoroutine (PauseSequence (this.pausedSkill > 0, value, this.pauseSequenceDuration));
			}
		}
	}

	public bool IsCompletelyPaused { 
		get { 
			return Time.timeScale <= 0.0f; 
		}
	}
	public bool IsCompletelyUnPaused { 
		get { 
			return Time.timeScale >= 1.0f; 
		}
	}

	public float PowerupDurationExtra { get; set; }
	public float PowerupDurationExtraRate { get; set; }

	/// <summary>
	/// Zero before StartGame. Afterwards it is the scaled gap between the start x and the smallest
	/// x reached, rounded up, so moving back toward the start never lowers it.
	/// </summary>
	public float DistanceTravelled {
		get {
			return this.gameStarted ? Mathf.Ceil(Mathf.Abs (this.startX - this.maxX) * this.distanceScale) : 0.0f;
		}
	}

	public List<Booster> BoosterInstances {
		get {
			return insantiatedBoosters;
		}
	}

	public List<Booster> BossBoosterInstances {
		get {
			return insantiatedBossBoosters;
		}
	}

	public float pauseSequenceDuration = 0.5f;
	public float onResurrectPauseSequenceDuration = 1.5f;
	/// <summary>
	/// maxX holds the smallest x seen so far, because Update only ever lowers it.
	/// </summary>
	float startX = 0.0f, maxX = 0.0f;
	float lastThemeChangedX = 0.0f;
	float lastEventDispatch = 0.0f;
	bool inSpeedupTransition = false;
	bool tracking = false;
	bool gameStarted = false;

	/// <summary>
	/// Destruction and Enemy are read by direct index in Score and in final scoring, so these keys
	/// have to stay seeded. Other kinds, such as Lolipop, are added on first collection.
	/// </summary>
	Dictionary<IngameCollectables, int> collectedFromLevel = new Dictionary<IngameCollectables, int>{
		{IngameCollectables.Diamond, 0},
		{IngameCollectables.AdditionDiamond, 0},
		{IngameCollectables.Destruction, 0},
		{IngameCollectables.Enemy, 0},
		{IngameCollectables.Gem, 0}
	};
	int currentSpeedupIndex = 0;
	int resurrectCount = 0;

	bool paused = false;
	int pausedSkill = 0;

	List<Booster> insantiatedBoosters = new List<Booster>();
	List<Booster> insantiatedBossBoosters = new List<Booster>();

	/// <summary>
	/// Creates the RunTimer on a new GameObject before anything can read runTimer, and resets the
	/// per-run multipliers.
	/// </summary>
	protected override void Awake() {
		base.Awake ();

		// instantiate run timer and add it to scene
		this.runTimer = new GameObject ("runTimer").AddComponent<RunTimer>();

		this.diamondScoreMultiplier = GameDatas.configs.diamondScoreMultiplier;
		this.distanceScoreMultiplier = GameDatas.configs.distanceScoreMultiplier;
		this.PowerupDurationExtra = 0.0f;
		this.PowerupDurationExtraRate = 1.0f;
		isReadyResurrect = false;

		diamondCountMultiplier = 1.0f;
		gemSpawnProbabilityMultiplier = 1.0f;

		if (!UtilityFunctions.IsNull (comboSkillBackCover)) {
			comboSkillBackCover.enabled = false;
		}
	}

	/// <summary>
	/// Accepts only the first player. A second call is logged and ignored. The hero is parented to
	/// this controller and kept hidden at the spawn node until StartGame shows it.
	/// </summary>
	public void SetPlayerHero(BoostablePlayerCharacter playerCharacter) {
		if( this.Player != null || this.PlayerController != null) {
			Logger.Error ("Tried to instantiate a custom player when one already exists! This is not allowed");
			return;
		}

		this.Player = playerCharacter;
		this.PlayerController = playerCharacter.GetComponent<PlayerController>();

		// Use playerSpawnNode
		playerCharacter.transform.parent = this.transform;
		this.Player.ShowVisuals (false);
		playerCharacter.transform.position = playerSpawnNode.position;
	}
	public bool FreeRevive = false;


	//Boss Battle
	public Transform BossSpawnNode;

	public BossEntity BossInstance { get;private set; }

	/// <summary>
	/// Card IDs are written by indexer, so a repeated ID keeps the last prefab. Cards with no boss
	/// prefab are skipped. The boosters are attached to the boss object.
	/// </summary>
	public void SetBoss() {
		GameObject boss = Object.Instantiate (GameInitializer.BossPrefab);
		boss.SetActive (true);
		boss.transform.parent = this.transform;
		boss.transform.position = BossSpawnNode.position;
		this.BossInstance = boss.GetComponent<BossEntity> ();
		this.BossInstance.health = Singleton<GameController>.Instance.OpponentBossHealth;

		Dictionary<string, Booster> selectedBoosters = new Dictionary<string, Booster>();	
		foreach (Pair<CardDefinition, int> card in Singleton<GameController>.Instance.OpponentBossCards) {

			Booster prefab = card.First.GetBossPrefab ();
			if (UtilityFunctions.IsNull (prefab))
				continue;
			prefab.PreInstantiation ();
			selectedBoosters [card.First.ID] = prefab;
		}
		insantiatedBossBoosters = bossBoosters.InstantiateBoosters (boss, selectedBoosters, null, false);
	}

	/// <summary>
	/// Links the boss's damage events to the combo controller so that hits on the boss count toward
	/// combos.
	/// </summary>
	public void BossStartRunning() {
		BossInstance.WakeUp ();
		BossInstance.OnDamageListeners += new BattleEntity.DamageTaken (comboController.OnHit);
		foreach (Booster activeBooster in insantiatedBossBoosters)
			activeBooster.Activate ();
	}

	/// <summary>
	/// Keeps an order: booster prefabs are prepared first, the player must exist before
	/// InstantiateBoosters because the boosters attach to its GameObject, and the boss is built
	/// only when a boss prefab is set.
	/// </summary>
	public void PreInitialize() {
		
		Dictionary<string, Booster> selectedBoosters = new Dictionary<string, Booster>();
		foreach (CardDefinition card in Singleton<GameController>.Instance.SelectedCards) {
			Booster prefab = card.GetPrefab ();
			if (UtilityFunctions.IsNull (prefab))
				continue;
			prefab.PreInstantiation ();
			// Add throws on a repeated card ID, so selected card IDs have to be unique.
			selectedBoosters.Add (card.ID, prefab);
		}

		// Spawn default player if there isn't one already
		if (this.PlayerController == null || this.Player == null) {
			SpawnDefaultPlayer ();
		}

		IEnumerable<IGameModifier> modifiers = Singleton<GameController>.Instance.ModifierController.GetModifiers (BoosterModifier.tag);
		this.insantiatedBoosters = this.boosters.InstantiateBoosters(this.Player.gameObject, selectedBoosters, modifiers, true);

		if (GameInitializer.BossPrefab != null) {
			SetBoss ();
			CreateBossSceneElement ();
		}

		Singleton<GameController>.Instance.scoreExtra = 1.0f;
		Singleton<GameController>.Instance.coinExtra = 1.0f;

		this.Player.gameObject.AddComponent<CustomSkills> ();
	}

	/// <summary>
	/// Fills the object pool ahead of the boss fight: 4 combo hammers, 16 hammers and 16 spine
	/// particles. A missing prototype or component is skipped.
	/// </summary>
	public void CreateBossSceneElement() {
		GameObject proto = SceneSingleton<SpawnNode>.Instance.GetPrototype("hit_hammer_combo_10");
		if (proto != null) {
			DirectHitWeapon dwp = proto.GetComponent<DirectHitWeapon>();
			if (dwp != null) {
				ObjectPool.Pregenerate (dwp, 4);
			}
		}

		proto = SceneSingleton<SpawnNode>.Instance.GetPrototype("hit_hammer");
		if (proto != null) {
			DirectHitWeapon dwp = proto.GetComponent<DirectHitWeapon>();
			if (dwp != null) {
				ObjectPool.Pregenerate (dwp, 16);
			}
		}

		proto = SceneSingleton<SpawnNode>.Instance.GetPrototype("hit_spine_particle");
		if (proto != null) {
			SkeletonAnimation skeleton = proto.GetComponent<SkeletonAnimation>();
			if (skeleton != null) {
				ObjectPool.Pregenerate (skeleton, 16);
			}
		}
	}

	/// <summary>
	/// Runs once; later calls return at once. The run speed is set before StartTracking, because
	/// the theme-change distance is computed from that speed.
	/// </summary>
	public void StartGame() {
		if (gameStarted) {
			return;
		}

		this.Player.ShowVisuals (true);
		gameStarted = true;

		playerTarget.CurrentRunSpeed = this.speedPerLevel [this.currentSpeedupIndex];
		this.StartTracking ();

		this.playerSpawnNode.gameObject.SetActive (false);
		this.Player.gameObject.SetActive (true);
		this.Player.StartRunning ();

		foreach (Booster activeBooster in this.insantiatedBoosters) {
			activeBooster.Activate ();
		}

		if (this.BossInstance != null)
		{
			this.BossStartRunning ();
		}

		// The starter modifiers are cast to GameStarterModifier, so every modifier under that tag
		// must be of that type.
		IEnumerable<IGameModifier> startModifiers = Singleton<GameController>.Instance.ModifierController.GetModifiers(GameStarterModifier.tag);
		if (startModifiers != null) {
			foreach (GameStarterModifier starter in startModifiers) {
				starter.Apply ();
			}
		}

		playerTarget.Paused = false;

		lastEventDispatch = 0.0f;
		Singleton<EventController>.Instance.EventOccurred (GameEvent.RunStarted, null);

		// The timer and the revive count are reset last, so each run starts with no revives used.
		runTimer.ResetTime ();
		resurrectCount = 0;
	}

	public void StartNormalGameFlow() {
		if (NormalGameFlowStartedListeners != null) {
			NormalGameFlowStartedListeners ();
		}
	}

	/// <summary>
	/// Counts only while tracking is on, so pickups after the run has ended are ignored. Listeners
	/// receive the increment; the lolipop UI receives the running total.
	/// </summary>
	public void ResourceCollected(IngameCollectables resource, int count) {
		if (!tracking) {
			return;
		}

		if (!collectedFromLevel.ContainsKey(resource)) {
			collectedFromLevel [resource] = 0;
		}
		collectedFromLevel [resource] += count;

		if (ResourceCollectionListeners != null) {
			ResourceCollectionListeners (resource, count);
		}

		if (resource.Equals(IngameCollectables.Lolipop))
		{
			SceneSingleton<UI_InGame>.Instance.UpdateLolipopNum(collectedFromLevel[resource]);
		}
	}

	public void BattleEntityRespawned(BattleEntity entity) {
		if (OnRespawnListeners != null) {
			OnRespawnListeners (entity);
		}
	}

	/// <summary>
	/// Calculates the diamond count rounded to the upper 10. Example: 123 => 130, 130 => 130
	/// </summary>
	/// <returns>The rounded diamond count.</returns>
	protected int CalculateRoundedDiamondCount() {
		int count = Mathf.CeilToInt (collectedFromLevel [IngameCollectables.Diamond] * diamondCountMultiplier);
		count += Mathf.CeilToInt (collectedFromLevel [IngameCollectables.AdditionDiamond] * additionDiamondCountMultiplier);
		int remainder = count % 10;
		return remainder == 0 ? count : count + 10 - remainder;
	}

	private void SpawnDefaultPlayer() {
		BoostablePlayerCharacter boostedPlayer = Object.Instantiate(this.defaultPlayerCharacter);
		this.SetPlayerHero(boostedPlayer);
	}


	/// <summary>
	/// The speed-up, distance-event and minimum-x updates run only between StartTracking and the
	/// run's end.
	/// </summary>
	void Update() {
		// Missions are judged until the results are worked out, also once a dying boss has stopped
		// tracking: its kill is counted when it has died.
		if (Player != null && !isCalculateFinalScored) {
			this.UpdateSystems ();
		}
		if (!tracking || Player == null) {
			return;
		}

		this.CheckForSpeedUp ();
		this.CheckForRunningEvent ();

		if( this.Player.transform.position.x < this.maxX ) {
			this.maxX = this.Player.transform.position.x;
		}
	}

	void UpdateSystems() {
		// Update Missions
		MissionManager missions = Singleton<GameState>.Instance.MissionStatus;
		missions.Update ();
		// A level's mission whose goal is met ends the run.
		if (GameController.CurrentGameMode == GameController.GameMode.Mission && missions.CurrentActiveMission != null && missions.CurrentActiveMission.IsTotallyCompleted) {
			MissionCompletedEnd ();
		}
	}

	public void ActiveBattleEntityDied(ActiveBattleEntity enemy, BattleEntity.DamageSourceType reason, BattleEntity from) {
		if (ActiveBattleEntityDiedListeners != null) {
			ActiveBattleEntityDiedListeners (enemy, reason, from);
		}
	}

	/// <summary>
	/// Returns 0 for kinds that have never been collected, rather than throwing like the direct
	/// index does.
	/// </summary>
	public int GetCollectedResourceCount(IngameCollectables res) {
		return collectedFromLevel.ContainsKey (res) ? collectedFromLevel [res] : 0;
	}

	/// <summary>
	/// Shows an error dialog
	/// </summary>
	/// <param name="text">text displayed on the dialog</param>
	/// <param name="action">After the dialog, this function will be called</param>
	public void ShowErrorDialog(string text, System.Action action) {
		// Pause the game
		Paused = true;

		// Hide the loading screen
		SceneSingletonRequireExisting<Loading>.Instance.HideLoading();
	}

	public void UnhandledTransitionToOfflineStateOccurred() {
		if (UnhandledOfflineTransitionListeners != null) {
			UnhandledOfflineTransitionListeners ();
		}
	}

	#region Level tracking and game event scheduling
	/// <summary>
	/// Records the start x that DistanceTravelled measures from and sets up the first speed-up
	/// distance, which needs the player and its run speed in place.
	/// </summary>
	protected void StartTracking() {
		this.tracking = true;

		// Set starting positions as zero points for distance travelled etc calculations
		this.startX = this.Player.transform.position.x;

		// Initialize minimum x to starting point: at start this is zero because
		// the player hasn't moved yet
		this.maxX = this.startX;

		this.ResetRunningDistanceForThemeChange ();

		if (RunningStartedListeners != null) {
			RunningStartedListeners ();
		}
	}

	/// <summary>
	/// At most one event is sent per frame, and the mark moves up by exactly 100 each time. For
	/// example, with the mark at 0 and distance 101, one event is sent and the mark becomes 100;
	/// the next event needs more than 200. A larger jump is caught up over the following frames.
	/// </summary>
	protected void CheckForRunningEvent() {
		float distance = this.DistanceTravelled - this.lastEventDispatch;
		if (distance > 100.0f) {
			Singleton<EventController>.Instance.EventOccurred (GameEvent.HundredMetersAchieved, null);
			this.lastEventDispatch += 100.0f;
		}
	}

	/// <summary>
	/// Sets Time.timeScale to 0 or 1 before its first yield, so the change takes effect inside the
	/// StartCoroutine call itself.
	/// </summary>
	public IEnumerator PauseSequence(bool target, bool pause, float pausetime) {
		if (Mathf.Approximately(pausetime, 0.0f)) {
			pausetime = 0.001f;
		}

		float from = Time.timeScale, to = target ? 0.0f : 1.0f;

		Time.timeScale = to;


		yield return null;
	}
	#endregion

	#region Speed up and track distance
	/// <summary>
	/// Compares raw x distance since the last theme change, not scaled distance. The disable flag
	/// is set when listeners are notified, so the request goes out once; with no listeners the
	/// check repeats every frame.
	/// </summary>
	protected void CheckForSpeedUp() {

		if (this.inSpeedupTransition) {
			return;
		}

		if (this.DisableThemeChangeAndSpeedup) {
			return;
		}

		float distanceSinceLastTheme = Mathf.Abs (this.lastThemeChangedX - this.Player.transform.position.x);

		if (distanceSinceLastTheme > this.DistanceToChangeTheme) {
			if (this.SpeedUpTransitionStartedListeners != null) {
				this.DisableThemeChangeAndSpeedup = true;
				this.SpeedUpTransitionStartedListeners (true);
			}
		}
	}

	/// <summary>
	/// Only a speed-up transition sets inSpeedupTransition and passes a callback. A plain theme
	/// change leaves the speed level and the check flags as they are.
	/// </summary>
	public void TransitionToTheme(Theme theme, bool doSpeedUp) {
		System.Action cb = null;

		if (doSpeedUp) {
			this.inSpeedupTransition = true;
			this.DisableThemeChangeAndSpeedup = false;
			cb = this.SpeedupTransitionDone;
		}

		SceneSingleton<SpeedupTransitionController>.Instance.StartTransition (cb,theme);
	}

	/// <summary>
	/// Moves the level up, clamped to the last entry. With 4 levels, index 3 stays 3. The next
	/// speed-up distance is then measured from here using the new speed.
	/// </summary>
	public void SpeedupTransitionDone() {
		this.currentSpeedupIndex = Mathf.Min (this.currentSpeedupIndex + 1, this.speedPerLevel.Length - 1);
		this.playerTarget.CurrentRunSpeed = this.speedPerLevel [this.currentSpeedupIndex];

		this.inSpeedupTransition = false;

		this.ResetRunningDistanceForThemeChange ();

		if (this.SpeedUpListeners != null) {
			this.SpeedUpListeners();
		}
	}

	/// <summary>
	/// With speedUpTime 20 and a speed of 8 per second, the next speed-up comes after 160 x units.
	/// </summary>
	public void ResetRunningDistanceForThemeChange() {
		this.lastThemeChangedX = this.Player.transform.position.x;
		this.DistanceToChangeTheme = this.speedUpTime * this.playerTarget.CurrentRunSpeedInSeconds;
	}
	#endregion

	/// <summary>
	/// Pauses the game, then waits frame by frame until time has fully stopped before calling back.
	/// A boss death or a completed mission during the wait unpauses the game and drops the
	/// callback.
	/// </summary>
	protected IEnumerator WaitForPauseAndContinue(System.Action callback) {
		this.Paused = true;

		do {
			if (bossDie || Singleton<GameState>.Instance.MissionStatus.CurrentActiveMission != null && Singleton<GameState>.Instance.MissionStatus.CurrentActiveMission.IsTotallyCompleted) {
				Paused = false;
				Time.timeScale = 1f;
				yield break;
			}
			// This is a coroutine and we've just paused the game in this very Update() cycle so we need to wait until next Update() cycle
			// before proceeding because we don't want anything to write everything to the new frame before the game has come to a complete halt
			yield return null;
		} while (this.IsCompletelyPaused == false);
		

		callback();
	}

	/// <summary>
	/// Stops the fever and fade coroutines, lets a boss death animation finish, then fades for 0.3
	/// seconds and calls back once the fade is over.
	/// </summary>
	protected IEnumerator WaitForFadingComplete(System.Action callback) {
		SceneSingleton<FeverController>.Instance.StopAllCoroutines ();
		SceneSingletonRequireExisting<FadingCanvas>.Instance.StopAllCoroutines ();
		if (this.BossInstance != null && this.BossInstance.AnimationTarget.IsPlaying ("die")) {
			while (BossInstance.AnimationTarget.IsPlaying ("die")) {
				yield return null;
			}
		}
		SceneSingletonRequireExisting<FadingCanvas>.Instance.ReFade (0.3f, FadingCanvas.FadeStyle.EaseOut);
		while (SceneSingletonRequireExisting<FadingCanvas>.Instance.IsFading) {
			yield return null;
		}

		callback ();
	}

	/// <summary>
	/// Waits until Time.timeScale is back at 1 or more before calling back.
	/// </summary>
	protected IEnumerator WaitForRunningGame(System.Action callback) {
		while (!IsCompletelyUnPaused == true) {
			yield return null;

		}

		callback();
	}
	protected IEnumerator WaitForReadyResurrect(System.Action callback) {
		while (!isReadyResurrect) {
			yield return null;
		}
		callback ();
		// Reset after the callback, so the next free resurrect waits for a fresh ready signal.
		isReadyResurrect = false;
	}

	#region ContinueToNextPhase/GameEnding
	/// <summary>
	/// Hides the player and its target and hands the run to GameController. No final score is
	/// calculated here.
	/// </summary>
	public void AbortRun() {
		this.Player.gameObject.SetActive (false);
		this.playerTarget.gameObject.SetActive (false);
		Singleton<GameController>.Instance.RunningAborted ();
	}

	/// <summary>
	/// Stops tracking first so that distance and resources are frozen. It then clears the area
	/// around the player and removes the run target.
	/// </summary>
	public void MissionCompletedEnd() {
		this.tracking = false;

		this.Player.ForceUnmount ();

		if (this.Player.IsReservedForCarrying && this.currentActiveCarrier != null) {
			this.currentActiveCarrier.Deactivate (true);
		}

		UtilityFunctions.DestroyEnemiesAroundArea (this.Player, this.Player.transform.position, 50.0f, false, true);

		gapFillController.ActivateFillGaps ();
		this.playerTarget.gameObject.SetActive (false);
		gapFillController.DeactivateFillGaps ();

		// Ends any pending pause or revive coroutines before timeScale is forced to 1. This must
		// come before CaculateFinalScore, because that method starts its own coroutine, which this
		// call would otherwise stop.
		StopAllCoroutines ();

		Time.timeScale = 1.0f;

		CaculateFinalScore ();


		Singleton<EventController>.Instance.EventOccurred (GameEvent.MissionCompleted, Singleton<GameState>.Instance.MissionStatus.CurrentActiveMission);
	}

	/// <summary>
	/// Does the same teardown as a completed mission and also halts boss and player skills, but
	/// leaves scoring to BossKilled.
	/// </summary>
	public void OnBossStartDyingSequence() {
		this.tracking = false;

		this.Player.ForceUnmount ();

		if (this.Player.IsReservedForCarrying && this.currentActiveCarrier != null) {
			this.currentActiveCarrier.Deactivate (true);
		}

		UtilityFunctions.DestroyEnemiesAroundArea (this.Player, this.Player.transform.position, 50.0f, false, true);

		this.BossInstance.PauseSkills (null);
		this.Player.PauseSkills (null);

		gapFillController.ActivateFillGaps ();
		this.playerTarget.gameObject.SetActive (false);
		gapFillController.DeactivateFillGaps ();
	}

	public void BossKilled() {
		StopAllCoroutines ();

		Time.timeScale = 1.0f;

		this.CaculateFinalScore ();

	}

	/// <summary>
	/// Guarded so that the score is reported once, whichever ending reaches it first. The flag also
	/// stops Update from running missions.
	/// </summary>
	void CaculateFinalScore()
	{
		if (isCalculateFinalScored== true)
		{
			return;
		}
		isCalculateFinalScored = true;
		StartCoroutine (WaitForFadingComplete (CaculateFinalScoreCallBack));
	}
	void CaculateFinalScoreCallBack()
	{
		Dictionary<string, int> eventParameter = new Dictionary<string, int>();
		eventParameter.Add ("runningDistance", (int)DistanceTravelled);
		Singleton<EventController>.Instance.EventOccurred (GameEvent.RunDone, eventParameter);

		// The kill count passed on is destruction plus enemy kills.
		int n = collectedFromLevel [IngameCollectables.Destruction] + collectedFromLevel [IngameCollectables.Enemy];

		int lolipop = 0;
		if (Singleton<GameState>.Instance.isChildrensDayEventActive)
		{
			if (collectedFromLevel.ContainsKey(IngameCollectables.Lolipop))
			{
				lolipop = collectedFromLevel[IngameCollectables.Lolipop];
			}

			// Lolipops count only while the event is active and are capped at 3; for example, 5
			// collected gives 3.
			if (lolipop > 3)
			{
				lolipop = 3;
			}
		}

		Singleton<GameController>.Instance.RunningDone(n, 
			this.CalculateRoundedDiamondCount (), 
			(int)DistanceTravelled, 
			lolipop, 
			this.runTimer.RunTime,
			(int)this.Score);
	}
	#endregion

	/// <summary>
	/// A free resurrect is handled first and waits for the ready signal. Paid revives exist only in
	/// Mission and Boss modes, at revive counts 0 to 2; a fourth death, or any other mode, ends the
	/// run.
	/// </summary>
	public void PlayerDied() {
		if (Player.freeResurrectCount>0) {
			if (PlayerFreeResurrectListeners!=null) {
				PlayerFreeResurrectListeners ();
			}
			StartCoroutine(WaitForReadyResurrect(delegate() {
				HandleResurrect("Free_By_Skill");
			}));
		}else if (GameController.CurrentGameMode == GameController.GameMode.Mission || GameController.CurrentGameMode == GameController.GameMode.Boss) {
			if (this.resurrectCount >= 3 || this.resurrectCount < 0) {
				ResurrectDenied ();
			}
			else
			{
				SoundManager<GameSoundManager>.instance.PlayBGM(BGMType.HeartPound);
				Pair<PurchaseType, NonIapPurchaseData> purchaseDef = GameDatas.purchases.GetCostForRevive (this.resurrectCount);
				StartCoroutine (WaitForPauseAndContinue (delegate() {
					// No revive pack for this count, or one sold only as an in-app purchase, has no
					// gem cost to show.
					ShowResurrectDialog (purchaseDef != null ? purchaseDef.Second : null, resurrectCount > 0);
				}));
			}
		} else {
			ResurrectDenied ();
		}
	}

	/// <summary>
	/// Ads and Practice mode revive without cost. Otherwise the gem price for the current revive
	/// count is charged, and ShoppingCart.ReviveHandle reports the result to UseGemResurrect.
	/// </summary>
	protected void ResurrectAccepted(bool isWatchADS) {
		if (isWatchADS) {
			HandleResurrect ("WATCH_ADS");
			return;
		}

		if (GameController.CurrentGameMode == GameController.GameMode.Practice) {
			HandleResurrect ("FREE_PRACTICE");
			return;
		}

		Wallet wallet = Singleton<GameState>.Instance.Wallet;

		Pair<PurchaseType, NonIapPurchaseData> purchaseDef = GameDatas.purchases.GetCostForRevive (this.resurrectCount);
		// Without a gem cost for this revive it cannot be bought with gems, so it is denied.
		if (purchaseDef == null || purchaseDef.Second == null) {
			ResurrectDenied ();
			return;
		}
		wallet.TryPurchaseItem (Wallet.Currency.GEMS, purchaseDef.Second.cost, delegate(int coinCost, int gemCost) {
			Singleton<GameState>.Instance.ShoppingCart.ReviveHandle (purchaseDef.First, purchaseDef.Second.cost, UseGemResurrect);
			SceneSingleton<MonsuAnalytics>.Instance.NonIAPPurchaseMade (Wallet.Currency.GEMS, purchaseDef.Second.cost, purchaseDef.First.ToString (), 1);
		}, 0, 0, true);

	}

	void UseGemResurrect(bool successed) {
		if (successed) {
			HandleResurrect ("USE_GEMS");
		} else {
			ResurrectDenied ();
		}
	}

	/// <summary>
	/// When free resurrects remain, the increment is undone and one free resurrect is used instead.
	/// For example, count 1 with 1 free becomes 2, then back to 1, with 0 free left, so free
	/// revives take no paid slot.
	/// </summary>
	protected void HandleResurrect(string Type) {
		this.resurrectCount++;
		Singleton<EventController>.Instance.EventOccurred (GameEvent.PlayerResurrected, Type);

		this.Player.Resurrect (true);
		UtilityFunctions.OptionalPlayParticles (this.onReviveParticles);
		SceneSingleton<PowerupController>.Instance.SpawnPowerup (Powerup.powerType.shield);

		if (Player.freeResurrectCount>0) {
			resurrectCount--;
			Player.freeResurrectCount--;
		}

		// The field is written directly so the longer revive pause sequence is used; the run timer
		// is unpaused here as the Paused setter would.
		this.paused = false;
		runTimer.TogglePause (false);
		StartCoroutine (PauseSequence (paused, false, onResurrectPauseSequenceDuration));

		if (PlayerResurrectListeners!=null) {
			PlayerResurrectListeners ();
		}

		// The pause button is re-enabled only once time has fully resumed.
		StartCoroutine (WaitForRunningGame (delegate() {
			SceneSingleton<UI_InGame>.Instance.SetPauseButtonInteractable (true);
		}));
	}

	/// <summary>
	/// Tracking always stops, so no more distance or pickups are counted after a refused revive.
	/// </summary>
	public void ResurrectDenied() {
		tracking = false;
		// When the boss has died, scoring is left to its kill (BossKilled, or the boss level's
		// mission), and only tracking stops here.
		if (bossDie) {
			return;
		}
		StopAllCoroutines ();

		// Coroutines that were stopped may have left time paused, so the scale is restored before
		// scoring.
		Time.timeScale = 1.0f;

		CaculateFinalScore ();
	}

	protected void ShowResurrectDialog(NonIapPurchaseData cost, bool playerHasRevivedOnce = false) {
		SceneSingleton<UI_InGame>.Instance.ShowResurrectDialog (ResurrectAccepted, ResurrectDenied, cost, this.resurrectCount);
	}

	private bool DeclineNetworkPolling() {
		return false;
	}

	/// <summary>
	/// Returns pooled objects before the base singleton teardown.
	/// </summary>
	protected override void OnDestroy() {
		ObjectPool.Release();

		ObjectPool.ReleaseDefaultObjects ();

		base.OnDestroy ();
	}

	/// <summary>
	/// On suspend, the pause menu opens only during a normal run that is not already paused, when
	/// no tutorial sequence is active and nothing is shown by the loading screen.
	/// </summary>
	void OnApplicationPause(bool didPause) {
		if (!didPause) {
			Singleton<GameController>.Instance.GameResumed ();
		} else {
			Singleton<GameController>.Instance.GameSuspended ();
			if (this.Paused) {
				return;
			}
			if (this.Player.VitalityStatus != CharacterEntity.CharacterStatus.InNormalRun) {
				return;
			}
			if (Singleton<CustomSequenceManager>.Instance.IsCustomSequenceActive (typeof(IngameTutorialSequence).ToString ())) {
				return;
			}
			if (SceneSingletonRequireExisting<Loading>.Instance.IsSomethingVisible ()) {
				return;
			}

			SceneSingleton<UI_InGame>.Instance.PausedGame ();
		}
	}

	/// <summary>
	/// Losing focus is handled like an app pause, and regaining it like a resume.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		OnApplicationPause (!focus);
	}

	//Combo

	[Header("Combo")]
	public Camera comboCamera;

	public ComboController comboController;
	public ComboUIManage comboUI;
	public SpriteRenderer comboSkillBackCover;
	/// <summary>
	/// Read by WaitForPauseAndContinue and ResurrectDenied to skip revive dialogs and scoring once
	/// the boss has died.
	/// </summary>
	public bool bossDie = false;

	/// <summary>
	/// Moves the weapon onto the boss's z plane so that its flight stays in x and y. From (0,0,5)
	/// toward a boss at (3,4,0) with speed 10, the velocity is (6,8,0). This needs a boss instance.
	/// </summary>
	public void DirectHitBossWithWeapon(FlyingWeapon weapon, Vector3 startPosition, float flySpeed) {

		Vector3 bpos = this.BossInstance.HitPosition;
		Vector3 wpos = startPosition;
		wpos.z = bpos.z;

		weapon.transform.position = wpos;
		Vector3 dir = bpos - wpos;

		weapon.ShootToDirection (flySpeed * dir.normalized, this.transform);
	}

	public void SetComboBackCover(bool show) {
		comboSkillBackCover.enabled = show;
	}


	public void SavePlayerWhenPlayerTakeDamage() {
		takeDamageSaver.SavePlayer (Player);
	}

	/// <summary>
	/// Counts 0, 1 and 2 map to packs 1 to 3; any other count, negative ones included, maps to pack
	/// 3.
	/// </summary>
	public PurchaseType GetReviveType(int count) {
		switch (count) {
		case 0:
			return	PurchaseType.revivePack1;
		case 1:
			return	PurchaseType.revivePack2;
		case 2:
			return	PurchaseType.revivePack3;
		default:
			return PurchaseType.revivePack3;
		}
	}

	/// <summary>
	/// The current speed relative to the first level, never below 1. For example, 12 against 8
	/// gives 1.5.
	/// </summary>
	public float GetSpeedRate() {
		return Mathf.Max (1.0f, playerTarget.CurrentRunSpeed / speedPerLevel [0]);
	}

	/// <summary>
	/// Plays all the flash particles, waits while the first one is still playing, then stops and
	/// hides them all. This needs at least one entry.
	/// </summary>
	public IEnumerator ShowFlashParticle() {
		for (int i = 0; i < flashParticles.Length; i++) {
			flashParticles [i].gameObject.SetActive (true);
			flashParticles [i].Play ();
		}
		while (flashParticles[0].isPlaying) {
			yield return null;
		}
		for (int i = 0; i < flashParticles.Length; i++) {
			flashParticles [i].Stop ();
			flashParticles [i].gameObject.SetActive (false);
		}
	}
}
