using UnityEngine;

/// <summary>
/// A behaviour of which the scene holds one. Instance finds it, and when there is none it makes a
/// game object named after the type with the component on it.
/// </summary>
public class SceneSingleton<T> : SceneSingletonRequireExisting<T> where T : MonoBehaviour
{
    public static new T Instance
    {
        get
        {
            T found = Find();
            if (found == null)
            {
                // AddComponent sends Awake, which registers the new component.
                found = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return found;
        }
    }
}
