// Stand-in for Unity's engine (UnityEngine.Resources), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from a folder: an asset is the file &lt;path&gt;.json holding its serialized fields (see
    /// AssetReader). Missing art (a sprite, texture, material, animator controller or model) is a blank
    /// placeholder named after the last part of its path; a missing data asset or component is null.
    /// Loaded assets are kept per path and type.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        private static string rootFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The folder that plays the engine's Resources folder; setting it forgets what was loaded.</summary>
        public static string RootFolder
        {
            get { return rootFolder; }
            set
            {
                rootFolder = value;
                ClearCache();
            }
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>Loads whatever the file holds: a prefab (GameObject) or a data asset named by its "type" key; a missing file is a placeholder model.</summary>
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            path = path.Replace('\\', '/').Trim('/');
            Object found;
            if (cache.TryGetValue((path, systemTypeInstance), out found) && Object.IsAlive(found))
            {
                return found;
            }
            found = LoadUncached(path, systemTypeInstance);
            if (!ReferenceEquals(found, null))
            {
                cache[(path, systemTypeInstance)] = found;
            }
            return found;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string file = Path.Combine(rootFolder, path + ".json");
            string placeholderName = path.Substring(path.LastIndexOf('/') + 1);
            if (!File.Exists(file))
            {
                if (type == typeof(Sprite) || type == typeof(Material) || type == typeof(RuntimeAnimatorController))
                {
                    Object blank = (Object)Activator.CreateInstance(type, true);
                    blank.name = placeholderName;
                    return blank;
                }
                if (type == typeof(Texture2D))
                {
                    return new Texture2D(32, 32) { name = placeholderName };
                }
                if (type == typeof(GameObject) || type == typeof(Object))
                {
                    return AssetReader.Placeholder(placeholderName);
                }
                return null;
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                JsonElement root = document.RootElement;
                if (type == typeof(GameObject))
                {
                    return AssetReader.ReadPrefab(root, placeholderName);
                }
                if (typeof(Component).IsAssignableFrom(type) || (type == typeof(Object) && AssetReader.IsPrefab(root)))
                {
                    GameObject prefab = (GameObject)Load(path, typeof(GameObject));
                    return type == typeof(Object) ? prefab : prefab.GetComponent(type);
                }
                return AssetReader.ReadAsset(root, type, placeholderName);
            }
        }

        /// <summary>Every object of the type, in the scene or not, active or not (loaded assets included).</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>(EngineScene.FindObjects(type, true));
            foreach (Object asset in cache.Values)
            {
                foreach (Object o in AssetReader.ObjectsOf(asset))
                {
                    if (type.IsInstanceOfType(o) && !found.Contains(o))
                    {
                        found.Add(o);
                    }
                }
            }
            Array typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                typed.SetValue(found[i], i);
            }
            return (Object[])typed;
        }
    }
}
