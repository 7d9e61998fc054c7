/*
 * Streams a level toward -x from pooled WorldPart pieces placed edge to edge under this transform.
 * After InitializeSequence has run, StartGenerator lets the subclass pregenerate, places the
 * provider's start part and starts a loop. On each tick, that loop removes parts the target has
 * left far enough behind and appends parts until the world reaches CreateDistance beyond the
 * target. currentParts runs from oldest to newest, so only the first part is ever removed and only
 * the last one marks the world's end. Fever swaps in a single fever part and pauses creation until
 * the saved parts return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class WorldGenerator : MonoBehaviour {
	public delegate void WorldPartAdded(WorldPart part);
	public delegate void WorldPartRemoved(WorldPart part);
	public event WorldPartAdded WorldPartAddedListeners;
	public event WorldPartRemoved WorldPartRemovedListeners;

	public WorldDataProvider dataProvider;

	/// <summary>
	/// Inspector values that InitializeSequence copies into CreateDistance and DestroyDistance, the
	/// properties the parts read.
	/// </summary>
	public float createDistance = 40;
	public float destroyDistance = 40;
	/// <summary>
	/// With no parts, the first part's +x edge is placed this far on the +x side of the target.
	/// </summary>
	public float startingDistance = 40;

	public Transform target;

	public Vector3 identityPosition = Vector3.zero;
	/// <summary>
	/// Added after edge alignment, and because each new part aligns to the last part's actual edge,
	/// the offset applies at every seam: an x of -1 leaves a one-unit gap between parts.
	/// </summary>
	public Vector3 offsetBetweenWorldParts = Vector3.zero;

	public float worldGenerationCheckTime = 1;

    protected List<WorldPart > currentParts = new List<WorldPart > ();

	protected List<WorldPart> savedParts = new List<WorldPart >();

	protected bool initialized;

	protected bool paused;
	/// <summary>
	/// The target's local position when fever starts; on recovery, the saved parts shift by how far
	/// the target has moved since.
	/// </summary>
	protected Vector3 localTargetSaved;
	protected abstract void Pregenerate();

	public float CreateDistance { get; set; }
	public float DestroyDistance { get; set; }

	protected virtual bool isPVE { get; set; }

	/// <summary>
	/// Runs only once, and later calls end at once. initialized is set only after the provider's
	/// own sequence finishes, so StartGenerator must wait for this coroutine.
	/// </summary>
	public virtual IEnumerator InitializeSequence() {
		if (initialized) {
			yield break;
		}

		CreateDistance = createDistance;
		DestroyDistance = destroyDistance;
		yield return StartCoroutine(dataProvider.InitializeSequence());

		initialized = true;
	}

	public void StartGenerator() {
		// This only logs; generation continues anyway.
		if (!initialized) {
			DebugUtil.Error("WorldGenerator isn't initialized!");
		}

		Pregenerate();

		WorldPart startPart = dataProvider.GetStartPart();
		if (startPart != null) {
			AddNextPart(ObjectPool.Get<WorldPart>(startPart));
		}

		StartCoroutine(GenerateWorld(worldGenerationCheckTime));
        SceneSingletonRequireExisting<IngameController>.Instance.TransitionToTheme(GetCurrentTheme(), false);

        SceneSingletonRequireExisting<IngameController>.Instance.SpeedUpTransitionStartedListeners += UseNextSection;
	}

    protected abstract WorldPart GetNextPart();
    protected abstract Theme GetCurrentTheme();

	/// <summary>
	/// Takes a pooled instance only to read its needs, then returns it. Merging keeps the largest
	/// count per name rather than the sum: parts that need 3 and 5 of one name leave 5.
	/// </summary>
	protected void PregeneratePart(WorldPart part, Dictionary <string, int > neededObjects) {
		WorldPart generatedPart = ObjectPool.Get<WorldPart>(part);

        generatedPart.Initialize();

		foreach (KeyValuePair<string, int> needObject in generatedPart.objectInstanceNeeded) {
			if (!neededObjects.ContainsKey(needObject.Key) || neededObjects[needObject.Key] < needObject.Value) {
				neededObjects[needObject.Key] = needObject.Value;
			}
        }

        ObjectPool.Return<WorldPart>(ref generatedPart, true);
    }

    protected void PregenerateNeededObjects(Dictionary<string, int> neededObjects) {
        var spawnNode = SceneSingleton<SpawnNode>.Instance;

		List<Respawnable> poolObjects = new List<Respawnable >();

		foreach (KeyValuePair<string, int> needObject in neededObjects) {
            var prototype = spawnNode.GetPrototype(needObject.Key);
            if (prototype == null) {
				continue;
			}

			Respawnable res = prototype.GetComponent<Respawnable>();
			if (res == null) {
				continue;
			}

			// 1.2 times bigger because we have much persistent Objects such as burning man and ship in some part (so theme changes works well)
			for (int i = 0; i < needObject.Value * 1.2f; i++) {
				Respawnable obj = ObjectPool.Get<Respawnable>(res);
				obj.Respawn();
				
				obj.ForceDespawn();
				
				poolObjects.Add(obj);
            }
            
			// This entry's instances are returned once all exist, then the list is emptied so the
			// next entry does not return them again.
			foreach (Respawnable pooled in poolObjects) {
				Respawnable toReturn = pooled;
				ObjectPool.Return<Respawnable>(ref toReturn, true);
			}
			poolObjects.Clear();
		}
	}

	/// <summary>
	/// Removes parts from the front while the oldest part's -x edge lies at least DestroyDistance
	/// plus its extra delay on the +x side of the target. For example, with the edge at 150, the
	/// target at 100 and DestroyDistance 40, 50 &gt;= 40 so the part is removed. Stops at the first
	/// part that is still close.
	/// </summary>
	protected void DestroyPassedParts() {
		while (true) {
			if (currentParts.Count == 0) {
				break;
			}

			WorldPart part = currentParts[0];
			Bounds bounds = part.GetBounds();
			if (part.transform.position.x + bounds.center.x - bounds.extents.x - target.position.x >= DestroyDistance + part.ExtraDestructionDelayDistance) {
				if (WorldPartRemovedListeners != null) {
					WorldPartRemovedListeners(part);
				}

				// Despawn only flags the part; its own loop pools it later.
				part.Despawn();
				currentParts.RemoveAt(0);
			}
			else {
				break;
			}
		}
	}

	/// <summary>
	/// Reads the end before adding, because afterwards the new part would count as the last one.
	/// The new part's +x edge is placed on that end: with the end at -20, center.x 0 and extents.x
	/// 15, newPos.x is -35 and the part spans -50 to -20.
	/// </summary>
	protected void AddNextPart(WorldPart newPart) {
        float worldEndX = GetCurrentWorldEndX();
        
		currentParts.Add(newPart);
		newPart.CreateDistance = CreateDistance;
		newPart.DestroyDistance = DestroyDistance;
		newPart.Target = target;

        Bounds newPartBounds = newPart.GetBounds();
		if (newPartBounds.size.x <= 0)
        {
			DebugUtil.Error("part bounds.x is less or equal to zero.");
			return;
		}

		Vector3 newPos = identityPosition;
		newPos.x = worldEndX - newPartBounds.extents.x - newPartBounds.center.x;
		newPos += offsetBetweenWorldParts;

		newPart.transform.parent = transform;
        newPart.transform.localPosition = newPos;
        
		// Distances and Target are set above, before the part's loops start reading them.
		newPart.Respawn();

		if (WorldPartAddedListeners != null) {
			WorldPartAddedListeners(newPart);
		}
	}

	/// <summary>
	/// Appends parts while the world's end is still on the +x side of the target's x minus
	/// CreateDistance. With the target at 0 and CreateDistance 40, parts are added until the end
	/// reaches -40 or lower.
	/// </summary>
	protected void CreateNewParts() {
		Vector3 localTargetPos = transform.InverseTransformPoint(target.position);
        float localTargetX = localTargetPos.x;

		float worldEndX = GetCurrentWorldEndX();
        float requiredX = localTargetX - CreateDistance;

        while (worldEndX > requiredX)
        {
			WorldPart newPart = GetNextPart();
			// No next part: the world ends here.
			if (newPart == null) {
				break;
			}
			AddNextPart(newPart);
			worldEndX = GetCurrentWorldEndX();
		}
	}

	protected float GetCurrentWorldEndX() {
		if (currentParts.Count > 0) {
			WorldPart lastPart = currentParts[currentParts.Count - 1];
			Bounds bounds = lastPart.GetBounds();
			return lastPart.transform.localPosition.x + bounds.center.x - bounds.extents.x;
		}
        else
        {//initial world end point for first part spawning
			Vector3 localTargetPos = transform.InverseTransformPoint(target.position);
			return localTargetPos.x + startingDistance;
		}
	}

	/// <summary>
	/// Each tick waits t seconds and then for the next physics step; removal runs even while
	/// paused.
	/// </summary>
	private IEnumerator GenerateWorld(float t) {
		while (true) {
			DestroyPassedParts();
			if (!paused) {
				CreateNewParts();
			}

			yield return new WaitForSeconds(t);
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Returns the first part whose local x span contains the target, or null if none does.
	/// </summary>
	public WorldPart GetPartCurrentlyAtTarget() {
		Vector3 localTargetPos = transform.InverseTransformPoint(target.position);
		foreach (WorldPart part in currentParts) {
			Bounds bounds = part.GetBounds();
			Vector3 currentActualCenter = part.transform.localPosition + bounds.center;

			if (localTargetPos.x >= currentActualCenter.x - bounds.extents.x &&
				localTargetPos.x <= currentActualCenter.x + bounds.extents.x) {
				return part;
			}
		}
		return null;
	}

    public Vector3 GetCurrentWorldEndPosition() {
		Vector3 endPosition = transform.position;
        endPosition.x = GetCurrentWorldEndX();

		return endPosition;
	}

    protected virtual void UseNextSection(bool needSpeedUp) {}

    // for fever
    public void SwitchToFeverSection() {
        foreach (var part in currentParts) {
            savedParts.Add(part);
        }

        currentParts.Clear();
		foreach (var worldPart in savedParts) worldPart.gameObject.SetActive(false);

        var feverParts = dataProvider.GetFeverData(this is FixedWorldGenerator).feverParts; 
        AddNextPart(ObjectPool.Get<WorldPart>(UtilityFunctions.GetRandomEntryFromList(feverParts)));
        
        TransitionToFeverTheme();

		localTargetSaved = transform.InverseTransformPoint(target.position);
		paused = true;
	}

    /// <summary>
    /// Pools only the first entry, which is the fever part unless DestroyPassedParts already
    /// removed it. The saved parts then shift by the target's local movement during fever; for
    /// example, if the target went from 0 to -300, each part moves by -300. Respawn restarts their
    /// loops.
    /// </summary>
    public void RecoverFromFeverSection() {
        if (currentParts.Count > 0) {
            var part = currentParts[0];
            part.DespawnImmediately();
            currentParts.RemoveAt(0);
        }

        var diff = transform.InverseTransformPoint(target.position) - localTargetSaved;
        foreach (var part in savedParts) {
            currentParts.Add(part);
            part.gameObject.SetActive(true);
            part.transform.localPosition += diff;
            part.Respawn();
        }

        savedParts.Clear();
        
        TransitionFromFeverTheme();

        paused = false;
	}

    protected abstract void TransitionToFeverTheme ();
    
    protected abstract void TransitionFromFeverTheme ();
    
}
