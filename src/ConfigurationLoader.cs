/*
 * Loads a ScriptableObject of type T from the Resources "Configs" folder, by file name.
 */
using UnityEngine;

public static class ConfigurationLoader
{
    public static T Load<T>(string file) where T : ScriptableObject
    {
        return Resources.Load<T>("Configs/" + file);
    }
}
