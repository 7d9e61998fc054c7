// Stand-in for Unity's engine (UnityEngine.GameObject), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An object in the scene (or, when loaded from Resources, an asset that is not in the scene until
    /// instantiated) holding a Transform and other components.
    /// </summary>
    public sealed class GameObject : Object
    {
        [EngineState] internal readonly List<Component> components = new List<Component>();
        [EngineState] internal Transform transformComponent;
        [EngineState] internal bool activeSelfFlag = true;
        [EngineState] internal bool isAsset;

        /// <summary>
        /// Any layer number is stored as given in this stub, with no range check, unlike Unity,
        /// whose layer setter refuses values outside 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is stored as given in this stub, unlike Unity, whose tag setter throws when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = EngineScene.CreatingAssets;
            transformComponent = new Transform();
            Attach(transformComponent);
            if (!isAsset)
            {
                EngineScene.Register(this);
            }
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                {
                    if (!t.gameObject.activeSelfFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Activates or deactivates the object; behaviours get OnEnable/OnDisable.</summary>
        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            EngineScene.SyncTree(this);
        }

        // ---- components ----

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component (and the ones it requires); a behaviour is sent Awake and OnEnable when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformComponent is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return transformComponent;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (!isAsset)
            {
                EngineScene.RegisterComponent(component);
                EngineScene.Sync(component);
            }
            return component;
        }

        /// <summary>Puts a RectTransform in place of the plain Transform, keeping its place in the hierarchy.</summary>
        internal void ReplaceTransform(RectTransform rect)
        {
            Transform old = transformComponent;
            rect.owner = this;
            rect.TakePlaceOf(old);
            components[components.IndexOf(old)] = rect;
            transformComponent = rect;
            old.isDestroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.isDestroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return c;
                }
            }
            return null;
        }


        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.isDestroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>Depth first, this object first; inactive objects below it are skipped unless asked for.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, false, found);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, found);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)(object)found[i];
            }
            return result;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        /// <summary>
        /// The object searched from is always searched, active or not; below it, inactive objects
        /// are skipped unless asked for.
        /// </summary>
        internal void CollectInChildren(Type type, bool includeInactive, List<Component> found, bool searchedFrom = true)
        {
            if (!includeInactive && !searchedFrom && !activeSelf)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in transformComponent.children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, found, false);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        /// <summary>This object first, then up through its parents.</summary>
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // ---- find ----

        /// <summary>Finds an active object in the scene by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineScene.LiveGameObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transformComponent;
                bool matches = true;
                for (int i = parts.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parentTransform;
                    matches = t != null && t.gameObject.name == parts[i];
                }
                if (matches && (!name.StartsWith("/") || t.parentTransform == null))
                {
                    return go;
                }
            }
            return null;
        }
    }
}
