using UnityEngine;

/// <summary>
/// A behaviour of which the scene holds one. Instance finds it, and when there is none it makes a
/// game object named after the type with the component on it.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// True while a live (not destroyed) instance is registered or active in the scene; never
    /// creates one.
    /// </summary>
    public static bool DoesInstanceExist
    {
        get { return Find() != null; }
    }

    public static T Instance
    {
        get
        {
            T found = Find();
            if (found == null)
            {
                // AddComponent sends Awake, which registers the new component.
                found = new GameObject(typeof(T).Name).AddComponent<T>();
                instance = found;
            }
            return found;
        }
    }

    private static T Find()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<T>();
        }
        return instance;
    }

    /// <summary>
    /// The first instance stays the one used; a later duplicate is only warned about.
    /// </summary>
    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this)
        {
            Debug.LogWarning("A second " + typeof(T).Name + " woke up; the first one stays the instance.");
        }
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }
}
