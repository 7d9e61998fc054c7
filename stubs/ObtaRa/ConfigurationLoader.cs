// Stands in for the ObtaRa table library's config loader. It reads the same store as the game's
// global ConfigurationLoader: the asset at Resources "Configs/<name>".
using UnityEngine;

namespace ObtaRa
{
    public static class ConfigurationLoader
    {
        /// <summary>
        /// Returns null when no asset of type T is found at that path.
        /// </summary>
        public static T Load<T>(string name) where T : ScriptableObject
        {
            return Resources.Load<T>("Configs/" + name);
        }
    }
}
