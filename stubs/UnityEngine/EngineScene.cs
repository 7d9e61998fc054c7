// Stand-in for Unity's engine (the loaded scene's objects), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The one scene: its objects and components, the messages sent when they come, go, switch on
    /// or off, and the destroys waiting for the end of the frame.
    /// </summary>
    internal static class EngineScene
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> engineComponents = new List<Component>();
        /// <summary>
        /// An Object that is neither a GameObject nor a Component is only flagged as destroyed in
        /// this stub and gets no OnDisable or OnDestroy, unlike Unity, which sends those messages
        /// to a ScriptableObject when it is destroyed.
        /// </summary>
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();

        /// <summary>While above zero, new GameObjects are assets (outside the scene, sent no messages).</summary>
        internal static int assetDepth;

        internal static bool CreatingAssets
        {
            get { return assetDepth > 0; }
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
            else if (c is Collider || c is ITicking || c is Camera || c is Rigidbody)
            {
                engineComponents.Add(c);
            }
        }

        /// <summary>Brings an asset hierarchy (a fresh clone) into the scene, then sends its messages.</summary>
        internal static void Adopt(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                go.isAsset = false;
                Register(go);
                foreach (Component c in go.components)
                {
                    RegisterComponent(c);
                }
            }
            SyncTree(root);
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transformComponent.children)
            {
                AddSubtree(child.gameObject, list);
            }
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed)
                {
                    yield return go;
                }
            }
        }

        /// <summary>Scene objects of a type (components of active objects unless inactive ones are asked for).</summary>
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (GameObject go in LiveGameObjects())
                {
                    if (includeInactive || go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            foreach (GameObject go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.isDestroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- messages for switching on and off ----

        internal static void SyncTree(GameObject root)
        {
            if (root.isAsset || root.isDestroyed)
            {
                return;
            }
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    Sync(c);
                }
            }
        }

        /// <summary>
        /// Brings a behaviour's messages up to date with its state: Awake once its object is active,
        /// then OnEnable/OnDisable as it becomes active and enabled or stops being so.
        /// </summary>
        internal static void Sync(Component component)
        {
            GameObject go = component.owner;
            if (go == null || go.isAsset || component.isDestroyed || go.isDestroyed)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (component is IActivated activated && active != component.activeSent)
            {
                component.activeSent = active;
                activated.ActiveChanged(active);
            }
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                EngineMessages.Send(mb, "Awake");
                active = go.activeInHierarchy;
            }
            bool wanted = active && mb.enabled && mb.awoken && !mb.isDestroyed;
            if (wanted && !mb.enabledSent)
            {
                mb.enabledSent = true;
                EngineMessages.Send(mb, "OnEnable");
            }
            else if (!wanted && mb.enabledSent)
            {
                mb.enabledSent = false;
                EngineMessages.Send(mb, "OnDisable");
            }
            if (!active)
            {
                mb.StopAllCoroutines();
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroys.Add((target, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>Carries out the destroys that are due (all of them when forced).</summary>
        internal static void ProcessDestroys(bool all)
        {
            List<(Object target, float time)> due = new List<(Object, float)>();
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (all || pendingDestroys[i].time <= Time.time)
                {
                    due.Add(pendingDestroys[i]);
                    pendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach ((Object target, float time) in due)
            {
                DestroyNow(target);
            }
            gameObjects.RemoveAll(go => go.isDestroyed);
            behaviours.RemoveAll(mb => mb.isDestroyed);
            engineComponents.RemoveAll(c => c.isDestroyed);
        }

        internal static void DestroyNow(Object target)
        {
            if (target.isDestroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (target is Transform)
            {
                Debug.LogError("Destroying a Transform is not allowed; destroy its GameObject instead.");
            }
            else if (target is Component c)
            {
                DestroyComponent(c);
                if (c.owner != null)
                {
                    c.owner.components.Remove(c);
                }
            }
            else
            {
                target.isDestroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = Subtree(root);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
            }
            Transform parent = root.transformComponent.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(root.transformComponent);
                root.transformComponent.parentTransform = null;
            }
            foreach (GameObject go in all)
            {
                go.isDestroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.isDestroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb && c.owner != null && !c.owner.isAsset)
            {
                if (mb.enabledSent)
                {
                    mb.enabledSent = false;
                    EngineMessages.Send(mb, "OnDisable");
                }
                mb.StopAllCoroutines();
                if (mb.awoken)
                {
                    EngineMessages.Send(mb, "OnDestroy");
                }
            }
            c.isDestroyed = true;
        }

        /// <summary>Destroys every scene object and forgets pending work (for tests and restarts).</summary>
        internal static void Clear()
        {
            pendingDestroys.Clear();
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed && go.transformComponent.parentTransform == null)
                {
                    DestroyGameObject(go);
                }
            }
            gameObjects.Clear();
            behaviours.Clear();
            engineComponents.Clear();
            CoroutineRunner.StopAll();
        }
    }

    /// <summary>An engine component that advances with the frame (animations, particles).</summary>
    internal interface ITicking
    {
        void Tick(float deltaTime);
    }

    /// <summary>An engine component told when its object becomes active in the scene or stops being so.</summary>
    internal interface IActivated
    {
        void ActiveChanged(bool active);
    }
}
