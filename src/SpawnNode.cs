using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene node whose children are the prototypes of spawnable objects (hit effects, pooled
/// obstacles and gems), looked up by name. The children stay inactive; copies are made from them.
/// </summary>
public class SpawnNode : SceneSingleton<SpawnNode>
{
    private readonly Dictionary<string, GameObject> prototypes = new Dictionary<string, GameObject>();

    /// <summary>
    /// The child of that name, or null. On a miss the children are read again, so prototypes
    /// added later are found.
    /// </summary>
    public GameObject GetPrototype(string name)
    {
        GameObject prototype;
        if (prototypes.TryGetValue(name, out prototype) && prototype != null)
        {
            return prototype;
        }

        prototypes.Clear();
        foreach (Transform child in transform)
        {
            if (!prototypes.ContainsKey(child.name))
            {
                prototypes[child.name] = child.gameObject;
            }
        }

        return prototypes.TryGetValue(name, out prototype) ? prototype : null;
    }
}
