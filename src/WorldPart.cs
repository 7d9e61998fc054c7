/*
 * A streamed level piece that spawns and despawns its contents as a target moves along -x. Setup,
 * in the editor or in Initialize, records child placeholders that match pool prototypes as entries
 * sorted from high x to low x, treats the other Respawnable children as persistent objects, and
 * stores bounds relative to the part. Respawn starts four coroutines: two take and return pooled
 * instances for the entries as the target comes within CreateDistance and then goes
 * DestroyDistance past them, and two do the same for persistent objects without pooling. After
 * Despawn, the instanced despawn loop pools the part itself once everything has been despawned.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class WorldPart : MonoBehaviour
{
    /// <summary>
    /// Polling interval shared by all four loops.
    /// </summary>
    private const float TimeBetweenSpawnChecks = 0.05f;

    /// <summary>
    /// Number of recorded entries for each prototype name; WorldGenerator merges these counts to
    /// fill the pool.
    /// </summary>
    public Dictionary<string, int> objectInstanceNeeded;

    [SerializeField]
    [HideInInspector]
    protected List<RespawnsInfo> respawnsInfoList;

    /// <summary>
    /// Added to DestroyDistance by WorldGenerator, so this part stays in its list longer.
    /// </summary>
    public float ExtraDestructionDelayDistance = 0f;

    protected bool initialized;

    /// <summary>
    /// True once the entry data has been collected; Initialize then only recounts
    /// objectInstanceNeeded.
    /// </summary>
    [SerializeField]
    protected bool prebuilt;

    [SerializeField]
    [HideInInspector]
    protected Bounds partBounds;

    [SerializeField]
    [HideInInspector]
    public Respawnable[] persistentObjects;

    [SerializeField]
    [HideInInspector]
    protected Randomizer[] randomizers;

    /// <summary>
    /// Instances in spawn order, which follows x order, so the despawn loop walks it from front to
    /// back.
    /// </summary>
    protected List<Respawnable> spawnedObjects;

    /// <summary>
    /// Tells the instanced despawn loop that no more entries will be spawned.
    /// </summary>
    private bool allInstancedObjectsSpawned;
    /// <summary>
    /// Set by Despawn and cleared by Respawn, so a respawned part waits for a fresh Despawn before
    /// it is pooled.
    /// </summary>
    private bool canBeDespawned;

    /// <summary>
    /// How many of spawnedObjects (the first ones) are already despawned and back in the pool. Kept
    /// when the loops are started again on a part brought back after fever, so the loops go on
    /// where they stopped and nothing is spawned or returned twice.
    /// </summary>
    private int despawnedObjectsCount;

    /// <summary>
    /// One recorded placeholder: its prototype name, its position relative to the part, its world
    /// rotation and its original parent.
    /// </summary>
    [Serializable]
    public class RespawnsInfo
    {
        public string name;
        public Vector3 position;
        public Quaternion quaternion;
        public Transform parent;

        public RespawnsInfo(string name, Vector3 position, Quaternion quaternion, Transform parent)
        {
            this.name = name;
            this.position = position;
            this.quaternion = quaternion;
            this.parent = parent;
        }
    }

    public float CreateDistance { get; set; }
    public float DestroyDistance { get; set; }

    public Transform Target { get; set; }

    /// <summary>
    /// Initializes on demand, so a fresh pooled copy can report bounds before Respawn. The center
    /// is relative to the part's position.
    /// </summary>
    public Bounds GetBounds ()
    {
        if (!initialized)
        {
            Initialize();
        }

        return partBounds;
    }

    /// <summary>
    /// Marked Conditional on UNITY_EDITOR, so outside the editor every call to these setters is
    /// dropped at compile time, arguments included.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void SetBounds (Bounds bounds)
    {
        partBounds = bounds;
    }

    [System.Diagnostics.Conditional ("UNITY_EDITOR")]
    public void SetInitilizedFlag (bool flag)
    {
        initialized = flag;
    }

    [System.Diagnostics.Conditional ("UNITY_EDITOR")]
    public void SetPrebuiltFlag (bool flag)
    {
        prebuilt = flag;
    }

    /// <summary>
    /// Distances, Target and the part's position must be set before this call, because the loops
    /// read them when they start.
    /// </summary>
    public void Respawn ()
    {
        canBeDespawned = false;

        StartCoroutine(RespawnInstancedLoop());
        StartCoroutine(DespawnInstancedLoop());

        StartCoroutine(RespawnPersistentLoop());
        StartCoroutine(DespawnPersistentLoop());
    }

    public void Despawn ()
    {
        canBeDespawned = true;
    }

    /// <summary>
    /// Despawns every persistent object and pools only the instances not yet returned, counting
    /// from despawnedObjectsCount. It then resets the counters and pools the part without waiting
    /// for the target.
    /// </summary>
    public void DespawnImmediately()
    {
        foreach (var persistentObject in persistentObjects) {
            persistentObject.ForceDespawn();
        }

        for (int i = despawnedObjectsCount; i < spawnedObjects.Count; ++i) {
            Respawnable current = spawnedObjects[i];
            current.ForceDespawn();
            ObjectPool.Return<Respawnable>(ref current, true);
        }

        spawnedObjects.Clear();
        despawnedObjectsCount = 0;

        WorldPart self = this;
        ObjectPool.Return<WorldPart>(ref self, true, this.transform);
    }

    /// <summary>
    /// Runs until every entry has been both spawned and returned, polling whenever it catches up
    /// with the spawn loop. Each instance waits until the target is DestroyDistance past it: an
    /// object at x 10 with DestroyDistance 40 goes once the target reaches -30. The loop then waits
    /// for Despawn and for the persistent objects before pooling the part.
    /// </summary>
    IEnumerator DespawnInstancedLoop() {
        while (!allInstancedObjectsSpawned || despawnedObjectsCount < spawnedObjects.Count) {
            if (despawnedObjectsCount >= spawnedObjects.Count)
            {
                yield return new WaitForSeconds (TimeBetweenSpawnChecks);
                continue;
            }

            Respawnable nextObjectToDespawn = spawnedObjects[despawnedObjectsCount];
            float posXToDespawn = nextObjectToDespawn.transform.position.x - DestroyDistance;
            while (Target.position.x > posXToDespawn) {
                yield return new WaitForSeconds (TimeBetweenSpawnChecks);
            }

            nextObjectToDespawn.ForceDespawn();

            ObjectPool.Return<Respawnable>(ref nextObjectToDespawn, true);

            ++despawnedObjectsCount;
        }

        // persistentObjectsDespawned stays true when there are no persistent objects, so then only
        // Despawn holds the part.
        while (!canBeDespawned || !persistentObjectsDespawned) {
            yield return new WaitForSeconds (TimeBetweenSpawnChecks);
        }

        // Emptying the list lets the next Respawn start again from entry 0.
        spawnedObjects.Clear();
        despawnedObjectsCount = 0;
        
        WorldPart self = this;
        ObjectPool.Return<WorldPart>(ref self, true, transform);
    }

    /// <summary>
    /// The part position is read once. Entries are taken in list order, and each waits until
    /// target.x &lt;= its x + CreateDistance: an entry at -100 with CreateDistance 40 spawns once
    /// the target reaches -60.
    /// </summary>
    IEnumerator RespawnInstancedLoop ()  {
        allInstancedObjectsSpawned = false;
        
        Vector3 partPos = this.transform.position;
        // Objects already spawned (a part brought back after fever) are not spawned again.
        int idx = spawnedObjects.Count;
        int objectCount = respawnsInfoList.Count;

        while (idx < objectCount) {
            RespawnsInfo objTransform = respawnsInfoList[idx];
            Vector3 spawnPosition = objTransform.position + partPos;
            float posXToSpawn = spawnPosition.x + CreateDistance;

            while (Target.position.x > posXToSpawn) {
                yield return new WaitForSeconds (TimeBetweenSpawnChecks);
            }

            Respawnable instance = ObjectPool.Get<Respawnable>(objTransform.name);
            instance.transform.parent = objTransform.parent;
            UtilityFunctions.CopyTransformWorldInRespawnsInfoList(spawnPosition, objTransform.quaternion, instance.transform);
            instance.Respawn();

            spawnedObjects.Add(instance);

            ++idx;
        }

        allInstancedObjectsSpawned = true;
    }

    /// <summary>
    /// False only while DespawnPersistentLoop is running; the instanced despawn loop waits for it
    /// before pooling the part.
    /// </summary>
    bool persistentObjectsDespawned = true;
    /// <summary>
    /// Persistent objects are force-despawned and stay children of the part; they are never pooled.
    /// </summary>
    IEnumerator DespawnPersistentLoop() {
        if (persistentObjects == null || persistentObjects.Length == 0) {
            yield break;
        }

        persistentObjectsDespawned = false;

        int persistentObjectsIndex = 0;
        while (persistentObjectsIndex < persistentObjects.Length) {
            Respawnable nextObjectToDespawn = persistentObjects[persistentObjectsIndex];
            float posXToDespawn = nextObjectToDespawn.transform.position.x - DestroyDistance;
            while (Target.position.x > posXToDespawn) {
                yield return new WaitForSeconds (TimeBetweenSpawnChecks);
            }

            nextObjectToDespawn.ForceDespawn();

            ++persistentObjectsIndex;
        }

        persistentObjectsDespawned = true;
    }

    /// <summary>
    /// Uses the same distance rule as the instanced entries, in array order, reading each object's
    /// current world x.
    /// </summary>
    IEnumerator RespawnPersistentLoop() {
        if (persistentObjects == null || persistentObjects.Length == 0) {
            yield break;
        }

        int idx = 0;
        while (idx < persistentObjects.Length) {
            Respawnable obj = persistentObjects[idx];
            float posXToSpawn = obj.transform.position.x + CreateDistance;

            while (Target.position.x > posXToSpawn) {
                yield return new WaitForSeconds (TimeBetweenSpawnChecks);
            }

            obj.Respawn();

            ++idx;
        }
    }

    /// <summary>
    /// Runs once per instance, and later calls return at once, so a pooled part keeps its data.
    /// Without prebuilt data it measures bounds and gathers entries at run time. Persistent objects
    /// start despawned so that the respawn loop brings each one in by distance.
    /// </summary>
    public void Initialize ()
    {
        if (initialized) {
            return;
        }

        if (!prebuilt) {
            CalcBounds();
            CollectComponents(false);
            prebuilt = true;
        }
        else //rebuild objectInstanceNeeded
        {
            // The dictionary isn't serialized by Unity, so it is rebuilt from the list: entries A,
            // B, A give A 2 and B 1.
            objectInstanceNeeded = new Dictionary<string, int>();

            foreach (var respawnsInfo in respawnsInfoList)
            {
                var name = respawnsInfo.name;

                if (objectInstanceNeeded.ContainsKey(name))
                {
                    objectInstanceNeeded[name] = objectInstanceNeeded[name] + 1;
                }
                else
                {
                    objectInstanceNeeded[name] = 1;
                }
            }
        }

        if (respawnsInfoList != null) {
            // Sets the capacity only; the list starts empty.
            spawnedObjects = new List<Respawnable>(respawnsInfoList.Count);
        }
        
        if (persistentObjects != null) {
            foreach (var persObject in persistentObjects) {
                persObject.ForceDespawn();
            }
        }

        initialized = true;
    }

    /// <summary>
    /// Merges the world bounds of every child collider, then makes the center relative to the
    /// part's position so the bounds follow the part when it moves. With no collider, colliders[0]
    /// throws.
    /// </summary>
    public void CalcBounds()
    {
        Collider[] colliders = GetComponentsInChildren <Collider> ();
        Bounds bounds = colliders[0].bounds;
        for (int i = 1; i < colliders.Length; ++i) {
            bounds.Encapsulate (colliders[i].bounds);
        }

        bounds.center -= transform.position;

        partBounds = bounds;
    }

    /// <summary>
    /// Sorts entries and persistent objects from high x to low x, the order in which a target
    /// moving toward -x reaches them. The comparers never return 0, so items with equal x get no
    /// fixed order.
    /// </summary>
    public void CollectComponents (bool deleteTransform)
    {
        respawnsInfoList = new List<RespawnsInfo>();
        objectInstanceNeeded = new Dictionary<string, int>();
        GatherObjectsToInstantiate(respawnsInfoList, objectInstanceNeeded, deleteTransform);
        respawnsInfoList.Sort(delegate (RespawnsInfo obj1, RespawnsInfo obj2) {
            float pos1x = obj1.position.x;
            float pos2x = obj2.position.x;
            return pos1x > pos2x ? -1 : 1;
        });

        // Includes inactive children, but not the placeholders gathered above (the pooled instances
        // replace them), sorted the same way for the persistent loops.
        persistentObjects = Array.FindAll(GetComponentsInChildren<Respawnable>(true), r => !objectInstanceNeeded.ContainsKey(r.name));
        if (persistentObjects != null) {
            Array.Sort(persistentObjects, delegate (Respawnable obj1, Respawnable obj2) {
                float pos1x = obj1.transform.position.x;
                float pos2x = obj2.transform.position.x;
                return pos1x > pos2x ? -1 : 1;
            });
        }

        // Inactive children are included, and the randomizers are ordered the same way.
        randomizers = GetComponentsInChildren<Randomizer>(true);
        if (randomizers != null) {
            Array.Sort(randomizers, delegate (Randomizer obj1, Randomizer obj2) {
                        float pos1x = obj1.transform.position.x;
                        float pos2x = obj2.transform.position.x;
                        return pos1x > pos2x ? -1 : 1;
            });    
        }
    }

    /// <summary>
    /// Any active transform, the part itself included, whose name exactly matches a SpawnObjectList
    /// prototype becomes an entry. That transform is deactivated and recorded with its position
    /// relative to the part, its world rotation and its parent. With deleteTransform, the
    /// placeholders are destroyed after the loop rather than inside it, because the array being
    /// walked still holds them.
    /// </summary>
    protected void GatherObjectsToInstantiate(List<RespawnsInfo> instantiateTransform, Dictionary<string, int> needObjects, bool deleteTransform)
    {
        var partPosition = transform.position;
        var childrensTransform = GetComponentsInChildren<Transform>();

        SpawnObjectList so = SceneSingleton<SpawnObjectList>.Instance;
        UnityEngine.GameObject prototype;

        List<Transform> childToDelete = null;

        foreach (var childTransform in childrensTransform)
        {
            string gameObjectName = childTransform.name;

            prototype = so.GetPrototype(gameObjectName);
            if (prototype == null)
            {
                continue;
            }

            if (!needObjects.ContainsKey(gameObjectName))
            {
                needObjects[gameObjectName] = 0;
            }

            childTransform.gameObject.SetActive(false);
            needObjects[gameObjectName] += 1;

            var info = new RespawnsInfo(gameObjectName, childTransform.position - partPosition, childTransform.rotation, childTransform.parent);
            instantiateTransform.Add(info);

            if (deleteTransform) {
                if (childToDelete == null) childToDelete = new List<Transform>();
                childToDelete.Add(childTransform);
            }
        }

        if (childToDelete != null) {
            foreach (var child in childToDelete) {
                DestroyImmediate(child.gameObject);
            }

            childToDelete.Clear();
        }
    }

    public List<RespawnsInfo> getRespawnsInfoList 
    {
        get { return respawnsInfoList; }
    }

    /// <summary>
    /// Draws the stored bounds at the part's current position.
    /// </summary>
    protected virtual void OnDrawGizmos ()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube (transform.position + partBounds.center, partBounds.size);
    }

    /// <summary>
    /// Logs the full path of each object whose name, cut at its first space, names a prototype. A
    /// name such as "Rock (1)", where "Rock" is a prototype, fails the exact match in
    /// GatherObjectsToInstantiate.
    /// </summary>
    public void CheckPrototypeMismatch ()
    {
        var childrensTransform = GetComponentsInChildren <Transform> ();

        SpawnObjectList so = SceneSingleton<SpawnObjectList>.Instance;
        GameObject prototype;

        foreach (var childTransform in childrensTransform)
        {
            string gameObjectName = childTransform.name;
            int spaceIndex = gameObjectName.IndexOf (' ');
            if (spaceIndex < 0)
            {
                continue;
            }

            string objectName = gameObjectName.Substring (0, spaceIndex);
            prototype = so.GetPrototype (objectName);
            if (prototype != null)
            {
                Debug.LogWarning (childTransform.GetFullName ());
            }
        }
    }
}
