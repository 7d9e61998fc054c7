// Stand-in for Unity's engine (UnityEngine.ScriptableObject), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;

namespace UnityEngine
{
    /// <summary>A data asset outside the scene; Resources loads it from JSON of its serialized fields.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>Makes a new instance and sends it Awake and OnEnable.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            EngineMessages.Send(instance, "Awake");
            EngineMessages.Send(instance, "OnEnable");
            return instance;
        }
    }
}
