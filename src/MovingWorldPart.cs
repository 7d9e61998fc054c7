/*
 * Drives an obstacle that starts moving when the player comes near. It triggers either when the
 * player's x passes a threshold (optionally also requiring a height), or when the player enters a
 * box around its collider, in which case it may split into pieces instead. Each frame Update runs
 * one of three modes: moving split pieces, idle trigger checks, or motion (one-way and
 * accelerated, or back and forth with pauses). moveState rises from -1 by deltaTime/Duration. Time
 * is divided by the game speed rate and velocities are multiplied by it, so paths keep their
 * length. OnEnable restores the start pose for reuse.
 */
#region

using UnityEngine;

#endregion

public class MovingWorldPart : MonoBehaviour {
	[SerializeField]
	[Tooltip("循环移动")]
	public bool loop; //循环

    [SerializeField]
    [Tooltip("线速度")]
    public Vector3 linearVelocity; //线速度

    [Tooltip("线加速度")]
    [SerializeField]
    public Vector3 linearAcceleration; //线加速度

    [SerializeField]
    [Tooltip("角速度")]
    public float angularVelocity; //角速度

    [SerializeField]
    [Tooltip("角加速度")]
    public float angularAcceleration; //角加速度

	[Tooltip("移动时间")]
	[SerializeField]
	public float duration; //移动时间

	[Tooltip("开始移动距离差")]
	[SerializeField]
	public float startMoveDeltaX; //开始移动的距离差

	[Tooltip("是否检查Y方向位置")]
	[SerializeField]
	public bool checkDeltaY; //是否检查Y方向位置

	[Tooltip("开始移动的高度差")]
	[SerializeField]
	public float startMoveDeltaY; //开始移动的高度差

    [SerializeField]
    [Tooltip("是否碰到角色开始移动")]
    public bool moveOnColliderPlayer;

    [Tooltip("X偏移")]
    [SerializeField]
    public Vector2 moveOnColliderPlayerXOffSet;

    [Tooltip("Y偏移")]
    [SerializeField]
    public Vector2 moveOnColliderPlayerYOffSet;

    [Tooltip("移动停顿")]
    [SerializeField]
    public float startPointStopTime;    //开始点停顿

    /// <summary>
    /// Not serialized-attributed, but as a public field it is still shown in the inspector.
    /// </summary>
    public float endPointStopTime;  //结束点停顿

    /// <summary>
    /// Pause timers for the loop mode, counted up to startPointStopTime and endPointStopTime.
    /// </summary>
    private float nowStartStopTime;
    private float nowEndStopTime;

	[SerializeField]
	[Tooltip("分裂的obj")]
	public GameObject[] divisionObject; //分裂的obj
	/// <summary>
	/// originMaterial is restored on reset; changeMaterial is applied when the collider trigger
	/// fires, if changeMaterialMoving is set. Both are assigned through materialRender, which must
	/// be set whenever either is used.
	/// </summary>
	public Material originMaterial;
	public Material changeMaterial;
	public MeshRenderer materialRender;
	public bool changeMaterialMoving;

	/// <summary>
	/// Set by the parent's Division. The piece then moves for one Duration, ignoring the player.
	/// </summary>
	private bool divisionMoving; //分裂的obj是否处于移动状态
	private bool isAlreadyDivision;
	/// <summary>
	/// True when the part has division objects, so on the collider trigger it splits instead of
	/// moving itself.
	/// </summary>
	private bool isStop;
	/// <summary>
	/// The first loop leg starts without the start-point pause; later forward legs wait.
	/// </summary>
	private bool firstStop=true;
	public bool isMainPart=true; // hack: model level

    private Vector3 originLocalPosition;

    private Vector3 currentLinearVelocity; //当前线速度

	private Vector3 originLocalRotation;

    /// <summary>
    /// -1 at rest; below 0 is the first leg and from 0 to 1 the return leg of a loop. Each leg
    /// lasts one Duration.
    /// </summary>
    private float moveState;

    private float currentAngularVelocity; //当前角速度

    private bool moving;


	#region Properties

	float Duration {
		get {
			// Example: duration 2 at speed rate 2 gives 1 second per leg. The velocity is doubled
			// in ResetVariables, so the distance stays velocity times 2. Acceleration is scaled by
			// the rate squared for the same reason.
			return duration / SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate();
		}
		set { duration = value; }
	}

	#endregion

	#region Event Functions

	void Awake() {
		// The local start pose is captured once and restored by ResetVariables each time a pooled
		// part is re-enabled.
		originLocalPosition = transform.localPosition;
		originLocalRotation = transform.localEulerAngles;
	}

	void OnEnable() {
		moving = false;
		isStop = divisionObject.Length > 0;
		isAlreadyDivision = false;
        ResetVariables();
	}

    void OnTriggerEnter(Collider coll)
    {
    }

	void Update() {
		if (divisionMoving) {
			MeshCollider[] colliders=transform.GetComponentsInChildren<MeshCollider>();
			// Pieces run the same accelerated step as one-way motion. Non-main pieces keep their
			// MeshColliders off while moving, then switch them back on and stop.
			if (moveState < 0) {
				var t = Time.deltaTime;
				moveState += t / Duration;
				transform.position += currentLinearVelocity * t;
				transform.Rotate(Vector3.forward, currentAngularVelocity * t);
				currentLinearVelocity += linearAcceleration * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * t;
				currentAngularVelocity += angularAcceleration * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * t;
				if(!isMainPart){
					foreach(MeshCollider tempCollider in colliders){
						tempCollider.enabled=false;  // prevent collider enter other part which is not yet visible
					}
				}
			} else if(!isMainPart){
				divisionMoving=false;
				foreach(MeshCollider tempCollider in colliders){
					tempCollider.enabled=true;
				}
			}
			return;
		}
		if (!moving) {
			if (!SceneSingletonRequireExisting<IngameController>.DoesInstanceExist || UtilityFunctions.IsNull(SceneSingletonRequireExisting<IngameController>.Instance.Player)) {
				return;
			}
			var playerPos = SceneSingletonRequireExisting<IngameController>.Instance.Player.transform.position;
			var deltaX = playerPos.x - transform.position.x;
			if (!moveOnColliderPlayer) {
				// Example: with startMoveDeltaX 5 and the object at x 100, motion may start while
				// the player's x is below 105.
				if (deltaX < startMoveDeltaX) {
					moving = !checkDeltaY || (playerPos.y - transform.position.y > startMoveDeltaY);
				}
			} else {
				var collider=transform.GetComponentInChildren<MeshCollider>();
				if (collider == null) {
					return;
				}
				var isMounted = SceneSingletonRequireExisting<IngameController>.Instance.Player.IsMounted;
                // The 2.2 is added to the second component of each offset, which moves the box's
                // left x bound and its top y bound.
                Vector2 beginXMoveOffset = isMounted
	                                           ? moveOnColliderPlayerXOffSet + new Vector2(0, 2.2f)
	                                           : moveOnColliderPlayerXOffSet; //加2.2米，是因为站到怪物身上会升高2.2米
                Vector2 beginYMoveOffset = isMounted
	                                           ? moveOnColliderPlayerYOffSet + new Vector2(0, 2.2f)
	                                           : moveOnColliderPlayerYOffSet;
				// The player must be inside a box. Example: object at (10,0), collider width 4, X
				// offset (0.5,0.5), Y offset (1,3): x must lie between 8.5 and 11.5, and y between
				// 1 and 3.
				if (playerPos.x <
					transform.GetComponentInChildren<MeshCollider>().bounds.size.x / 2 + transform.position.x - beginXMoveOffset.x) {
					if (playerPos.x >
					    - transform.GetComponentInChildren<MeshCollider>().bounds.size.x / 2 + transform.position.x +
					    beginXMoveOffset.y) {
						if (playerPos.y >
						    transform.position.y + beginYMoveOffset.x) {
							if (playerPos.y < transform.position.y + beginYMoveOffset.y) {
								if(changeMaterialMoving){
									materialRender.material=changeMaterial;
								}
                                // The first trigger splits the object once. Parts without division
                                // objects start moving instead.
                                if (!isAlreadyDivision&&divisionObject.Length>0) {
                                    Division();
                                }else if(!isStop){
                                    moving = true;
                                }
							}
						}
					}
				}
			}
		} else {
			if (loop) {
				// First leg, forward along currentLinearVelocity. It waits out the start pause,
				// except on the very first leg.
				if (moveState < 0) { // moving from start to end
					nowEndStopTime = 0;
					if (firstStop) {
						nowStartStopTime = startPointStopTime;
						firstStop = false;
					}
					if (nowStartStopTime < startPointStopTime) {
						nowStartStopTime += Time.deltaTime;
					} else {
						moveState += Time.deltaTime / Duration;
						transform.position += currentLinearVelocity * Time.deltaTime;
					}
				} else if(moveState < 1) { // moving from end to start
					nowStartStopTime = 0;
					if (nowEndStopTime < endPointStopTime) {
						nowEndStopTime += Time.deltaTime;
					} else {
						moveState += Time.deltaTime / Duration;
						transform.position -= currentLinearVelocity * Time.deltaTime;
					}
				} else { // recovery
					// ResetVariables snaps back to the origin and sets moveState to -1. moving
					// stays true, so the loop repeats.
					ResetVariables();
				}
			} else {
				// One-way motion stops for good once moveState reaches 0, leaving the object where
				// it ended.
				if (moveState < 0) {
					var t = Time.deltaTime;
					moveState += t / Duration;
					transform.position += currentLinearVelocity * t;
					transform.Rotate(Vector3.forward, currentAngularVelocity * t);
					currentLinearVelocity += linearAcceleration * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * t;
					currentAngularVelocity += angularAcceleration * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate() * t;
				}
			}
		}
	}

	#endregion

    void ResetVariables() {

		// Pieces keep the pose and speeds given by Division and Reset; only the main part rewinds.
		if (!isMainPart){
			return;
		}
		transform.localPosition = originLocalPosition;
		transform.localEulerAngles = originLocalRotation;
		moveState = -1;
		currentLinearVelocity = linearVelocity * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate();
		currentAngularVelocity = angularVelocity * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate();
		if(originMaterial!=null)
		   materialRender.material=originMaterial;
		// Hides all split pieces again so they can be launched on the next trigger.
		SetFalse();
	}


	public void SetFalse(){
	
		for (int i = 0; i < divisionObject.Length; i++) {
			// Recursive, so pieces that have their own division objects hide their whole tree. The
			// main part itself stays active.
			divisionObject[i].GetComponent<MovingWorldPart>().SetFalse();
		}
		if (isMainPart) {
			return;
		}
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Primes a launched piece: it rewinds the motion state without moving it and hides the piece's
    /// own division objects.
    /// </summary>
    void Reset()
    {
        moveState = -1;
        currentLinearVelocity = linearVelocity * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate();
        currentAngularVelocity = angularVelocity * SceneSingletonRequireExisting<IngameController>.Instance.GetSpeedRate();
		for (int i = 0; i < divisionObject.Length; i++) {
			divisionObject[i].SetActive(false);
		}
    }


    private void Division() {
        isAlreadyDivision = true;
        for (int i = 0; i < divisionObject.Length; i++)
        {

            divisionObject[i].SetActive(true);
            // Pieces start at the parent's current world position, not at their own saved pose.
            divisionObject[i].transform.position = transform.position;
            divisionObject[i].GetComponent<MovingWorldPart>().divisionMoving = true;
            divisionObject[i].GetComponent<MovingWorldPart>().Reset();
        }
    }

    public void SetInfo()
    {

    }

}
