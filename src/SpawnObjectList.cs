using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of the objects a world part spawns from the pool; a child of a part whose name is in the
/// list stands for one of them.
/// </summary>
public class SpawnObjectList : SceneSingleton<SpawnObjectList>
{
    public List<GameObject> objects = new List<GameObject>();

    private readonly Dictionary<string, GameObject> byName = new Dictionary<string, GameObject>();

    /// <summary>
    /// The listed object of that name, or null.
    /// </summary>
    public GameObject GetPrototype(string name)
    {
        GameObject prototype;
        if (byName.Count != objects.Count)
        {
            byName.Clear();
            foreach (GameObject listed in objects)
            {
                if (listed != null && !byName.ContainsKey(listed.name))
                {
                    byName[listed.name] = listed;
                }
            }
        }

        return byName.TryGetValue(name, out prototype) ? prototype : null;
    }
}
