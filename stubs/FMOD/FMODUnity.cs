// Stands in for the FMOD integration for Unity (namespace FMODUnity), not rebuilt: the runtime
// manager that makes event instances and plays one-shots (no sound; what was asked is kept for tests
// to read), and the [EventRef] mark on event path fields.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Marks a string field as holding an FMOD event path. Metadata only.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EventRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        private static StudioSystem studioSystem = new StudioSystem();
        private static readonly List<EventInstance> instances = new List<EventInstance>();
        private static readonly List<string> oneShots = new List<string>();

        public static StudioSystem StudioSystem
        {
            get { return studioSystem; }
        }

        /// <summary>Every instance made by CreateInstance, oldest first.</summary>
        public static IReadOnlyList<EventInstance> Instances
        {
            get { return instances; }
        }

        /// <summary>The path of every one-shot played, oldest first.</summary>
        public static IReadOnlyList<string> OneShots
        {
            get { return oneShots; }
        }

        /// <summary>
        /// An empty path gives an instance that is not valid (every call on it does nothing) and
        /// a warning.
        /// </summary>
        public static EventInstance CreateInstance(string path)
        {
            bool valid = !string.IsNullOrEmpty(path);
            if (!valid)
            {
                Debug.LogWarning("FMOD: event not found: '" + path + "'");
            }
            EventInstance instance = new EventInstance(path, valid);
            instances.Add(instance);
            return instance;
        }

        /// <summary>An empty path only logs a warning.</summary>
        public static void PlayOneShot(string path)
        {
            PlayOneShot(path, Vector3.zero);
        }

        public static void PlayOneShot(string path, Vector3 position)
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("FMOD: event not found: '" + path + "'");
                return;
            }
            oneShots.Add(path);
        }

        /// <summary>Forgets every instance, one-shot and VCA (for tests).</summary>
        public static void Reset()
        {
            studioSystem = new StudioSystem();
            instances.Clear();
            oneShots.Clear();
        }
    }
}
