// Stand-in for Unity's engine (UnityEngine.MonoBehaviour), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A script component. The engine loop sends it its messages (Awake, OnEnable, Start, Update, ...),
    /// found by name on the class, and runs its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [EngineState] internal bool awoken;
        [EngineState] internal bool enabledSent;
        [EngineState] internal bool started;
        [EngineState] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now, then on as the loop advances.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (owner == null || owner.isAsset || isDestroyed || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine);
        }

        /// <summary>Starts the method of that name (returning IEnumerator) as a coroutine.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)EngineMessages.Call(this, methodName));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                CoroutineRunner.Stop(routine);
            }
        }

        /// <summary>Stops the coroutine started with this very enumerator, if any.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.root == routine)
                {
                    CoroutineRunner.Stop(c);
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                CoroutineRunner.Stop(c);
            }
        }
    }
}
