using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of reusable scene objects, kept per prototype. Get hands out an active instance (a waiting
/// one or a new copy of the prototype); Return deactivates the object, puts it back with its
/// prototype and clears the caller's reference. An object is pooled as its whole GameObject, so it
/// may be taken as one component and returned as another.
/// </summary>
public static class ObjectPool
{
    /// <summary>
    /// Instances waiting to be handed out, per prototype.
    /// </summary>
    private static readonly Dictionary<GameObject, List<GameObject>> waitingObjects = new Dictionary<GameObject, List<GameObject>>();

    /// <summary>
    /// The prototype of every instance the pool made.
    /// </summary>
    private static readonly Dictionary<GameObject, GameObject> prototypeOfInstance = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// The prototype a name stands for in Get(name): the first prototype of that name the pool was
    /// given, else the scene's prototype lists.
    /// </summary>
    private static readonly Dictionary<string, GameObject> defaultObjects = new Dictionary<string, GameObject>();

    public static T Get<T>(T prototype) where T : Component
    {
        if (prototype == null)
        {
            Logger.Error("ObjectPool.Get: no prototype given");
            return null;
        }

        GameObject instance = Take(prototype.gameObject);
        return instance.GetComponent<T>();
    }

    /// <summary>
    /// Null, with an error logged, when no prototype of that name is known or it lacks a T.
    /// </summary>
    public static T Get<T>(string name) where T : Component
    {
        GameObject prototype = FindPrototype(name);
        if (prototype == null)
        {
            Logger.Error("ObjectPool.Get: no prototype named " + name);
            return null;
        }

        GameObject instance = Take(prototype);
        T component = instance.GetComponent<T>();
        if (component == null)
        {
            Logger.Error("ObjectPool.Get: " + name + " has no " + typeof(T).Name);
        }
        return component;
    }

    /// <summary>
    /// Puts back the GameObject of obj, or of root when one is given, and sets obj to null. An
    /// object the pool did not make is only deactivated; one already waiting is not added twice.
    /// </summary>
    public static void Return<T>(ref T obj, bool deactivate, Transform root = null) where T : Component
    {
        if (obj == null)
        {
            obj = null;
            return;
        }

        GameObject instance = root != null ? root.gameObject : obj.gameObject;
        obj = null;

        if (deactivate)
        {
            instance.SetActive(false);
        }

        GameObject prototype;
        if (!prototypeOfInstance.TryGetValue(instance, out prototype))
        {
            return;
        }

        List<GameObject> waiting = WaitingList(prototype);
        if (!waiting.Contains(instance))
        {
            waiting.Add(instance);
        }
    }

    /// <summary>
    /// Makes count inactive instances of the prototype ready in advance.
    /// </summary>
    public static void Pregenerate<T>(T prototype, int count) where T : Component
    {
        if (prototype == null)
        {
            return;
        }

        GameObject prototypeObject = prototype.gameObject;
        Register(prototypeObject);
        List<GameObject> waiting = WaitingList(prototypeObject);
        for (int i = 0; i < count; ++i)
        {
            GameObject instance = Create(prototypeObject);
            instance.SetActive(false);
            waiting.Add(instance);
        }
    }

    /// <summary>
    /// Destroys the waiting instances and forgets every instance, as a scene ends.
    /// </summary>
    public static void Release()
    {
        foreach (List<GameObject> waiting in waitingObjects.Values)
        {
            foreach (GameObject instance in waiting)
            {
                if (instance != null)
                {
                    Object.Destroy(instance);
                }
            }
        }

        waitingObjects.Clear();
        prototypeOfInstance.Clear();
    }

    /// <summary>
    /// Forgets which prototype each name stands for.
    /// </summary>
    public static void ReleaseDefaultObjects()
    {
        defaultObjects.Clear();
    }

    private static GameObject Take(GameObject prototype)
    {
        Register(prototype);
        List<GameObject> waiting = WaitingList(prototype);

        GameObject instance = null;
        while (instance == null && waiting.Count > 0)
        {
            // Destroyed instances (gone with their parent) are dropped on the way.
            instance = waiting[waiting.Count - 1];
            waiting.RemoveAt(waiting.Count - 1);
        }

        if (instance == null)
        {
            instance = Create(prototype);
        }

        instance.SetActive(true);
        return instance;
    }

    private static GameObject Create(GameObject prototype)
    {
        GameObject instance = Object.Instantiate(prototype);
        instance.name = prototype.name;
        prototypeOfInstance[instance] = prototype;
        return instance;
    }

    private static void Register(GameObject prototype)
    {
        if (!defaultObjects.ContainsKey(prototype.name))
        {
            defaultObjects[prototype.name] = prototype;
        }
    }

    private static GameObject FindPrototype(string name)
    {
        GameObject prototype;
        if (defaultObjects.TryGetValue(name, out prototype) && prototype != null)
        {
            return prototype;
        }

        prototype = null;
        if (SceneSingleton<SpawnObjectList>.DoesInstanceExist)
        {
            prototype = SceneSingleton<SpawnObjectList>.Instance.GetPrototype(name);
        }
        if (prototype == null && SceneSingleton<SpawnNode>.DoesInstanceExist)
        {
            prototype = SceneSingleton<SpawnNode>.Instance.GetPrototype(name);
        }
        return prototype;
    }

    private static List<GameObject> WaitingList(GameObject prototype)
    {
        List<GameObject> waiting;
        if (!waitingObjects.TryGetValue(prototype, out waiting))
        {
            waiting = new List<GameObject>();
            waitingObjects[prototype] = waiting;
        }
        return waiting;
    }
}
