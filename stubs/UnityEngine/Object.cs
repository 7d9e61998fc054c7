// Stand-in for Unity's engine (UnityEngine.Object), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and is false as a bool,
    /// as in the engine; Destroy takes effect at the end of the frame.
    /// </summary>
    public class Object
    {
        [EngineState] private string objectName;
        [EngineState] internal bool isDestroyed;
        [EngineState] private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);

        private static int nextInstanceId;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return (objectName ?? "") + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.isDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null))
            {
                return !IsAlive(b);
            }
            if (ReferenceEquals(b, null))
            {
                return !IsAlive(a);
            }
            return false;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed)
            {
                return;
            }
            EngineScene.ScheduleDestroy(obj, t);
        }

        /// <summary>Old name of Destroy.</summary>
        public static void DestroyObject(Object obj, float t = 0f)
        {
            Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed)
            {
                return;
            }
            EngineScene.DestroyNow(obj);
        }

        /// <summary>There is one scene that is never unloaded, so this only marks the intent.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ---- Find ----

        /// <summary>The first component of the type on an active object of the scene.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in EngineScene.FindObjects(typeof(T), false))
            {
                return (T)o;
            }
            return null;
        }

        /// <summary>The components of the type on active objects of the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in EngineScene.FindObjects(typeof(T), false))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }
    }

    /// <summary>Marks the engine's own bookkeeping fields, which Instantiate does not copy.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class EngineStateAttribute : Attribute
    {
    }
}
