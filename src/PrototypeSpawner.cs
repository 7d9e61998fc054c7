/*
 * Looks up a spawner prototype by name for this object's transform and each of its child
 * transforms, skipping names that have no prototype.
 */
using UnityEngine;

public class PrototypeSpawner : MonoBehaviour
{
    public void Initialize()
    {
        Transform[] all = GetComponentsInChildren<Transform>();
        SpawnNode spawner = SpawnNode.Instance;
        foreach (Transform obj in all)
        {
            GameObject prototype = spawner.GetPrototype(obj.name);
            if (prototype == null)
            {
                continue;
            }
        }
    }
}
