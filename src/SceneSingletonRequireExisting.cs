using UnityEngine;

/// <summary>
/// A behaviour of which the scene must already hold one (it is placed in the scene, never made on
/// demand). Instance is null, with an error logged, when the scene has none; callers that may run
/// without it check DoesInstanceExist first.
/// </summary>
public class SceneSingletonRequireExisting<T> : MonoBehaviour where T : MonoBehaviour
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
                Debug.LogError("No " + typeof(T).Name + " exists in the scene.");
            }
            return found;
        }
    }

    protected static T Find()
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
