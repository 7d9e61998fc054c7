// Stand-in for Unity's engine (the player loop), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop that the host and the tests step. One frame: Start for new behaviours,
    /// FixedUpdate steps (each followed by moving the bodies, trigger checks and WaitForFixedUpdate
    /// coroutines), Update, coroutines, OnFrame, LateUpdate, WaitForEndOfFrame coroutines, then the
    /// destroys due.
    /// </summary>
    public static class EngineLoop
    {
        internal enum Phase
        {
            Idle,
            Start,
            FixedUpdate,
            AfterFixedUpdate,
            Update,
            Coroutines,
            LateUpdate,
            EndOfFrame,
        }

        private static float fixedAccumulator;

        internal static Phase CurrentPhase { get; private set; }

        internal static int FixedStepCount { get; private set; }

        /// <summary>Called once a frame after Update and the coroutines, for the animation and tween stand-ins to advance (Time.deltaTime is the frame's).</summary>
        public static event Action OnFrame;

        /// <summary>Exceptions thrown by the game's messages and coroutines (the loop logs them and goes on, as the engine does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>When set, an exception from a message or coroutine is thrown on to the caller of the loop instead of only logged.</summary>
        public static bool ThrowExceptions { get; set; }

        /// <summary>Runs one frame of deltaTime unscaled seconds.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            float scaled = deltaTime * Time.timeScale;
            Time.time += scaled;
            Input.BeginFrame();
            try
            {
                CurrentPhase = Phase.Start;
                RunStarts();

                fixedAccumulator += scaled;
                while (fixedAccumulator >= Time.fixedDeltaTime)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    CurrentPhase = Phase.FixedUpdate;
                    Broadcast("FixedUpdate");
                    Rigidbody.MoveBodies(Time.fixedDeltaTime);
                    Physics.CheckTriggers();
                    FixedStepCount++;
                    CurrentPhase = Phase.AfterFixedUpdate;
                    CoroutineRunner.Resume(Phase.AfterFixedUpdate);
                }
                Time.deltaTime = scaled;

                CurrentPhase = Phase.Start;
                RunStarts();
                CurrentPhase = Phase.Update;
                Broadcast("Update");
                CurrentPhase = Phase.Coroutines;
                CoroutineRunner.Resume(Phase.Coroutines);
                TickEngineComponents(scaled);
                RunFrameHooks();
                CurrentPhase = Phase.LateUpdate;
                Broadcast("LateUpdate");
                CurrentPhase = Phase.EndOfFrame;
                CoroutineRunner.Resume(Phase.EndOfFrame);
                EngineScene.ProcessDestroys(false);
            }
            finally
            {
                CurrentPhase = Phase.Idle;
                Input.EndFrame();
            }
        }

        /// <summary>Runs frames of deltaTime until the given unscaled seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Destroys every object of the scene, stops coroutines, forgets loaded assets and resets the clock and keys.</summary>
        public static void Reset()
        {
            EngineScene.Clear();
            Time.Reset();
            Input.Reset();
            fixedAccumulator = 0f;
            FixedStepCount = 0;
            CurrentPhase = Phase.Idle;
            Exceptions.Clear();
            Physics.Reset();
            Resources.ClearCache();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused, false);
        }

        /// <summary>Sends OnApplicationFocus(focused) to every active behaviour.</summary>
        public static void SendApplicationFocus(bool focused)
        {
            Broadcast("OnApplicationFocus", focused, false);
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
            if (ThrowExceptions)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in EngineScene.behaviours.ToArray())
            {
                if (!mb.started && mb.enabledSent && !mb.isDestroyed)
                {
                    mb.started = true;
                    object result = EngineMessages.Send(mb, "Start");
                    if (result is IEnumerator routine && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        private static void RunFrameHooks()
        {
            if (OnFrame == null)
            {
                return;
            }
            foreach (Action hook in OnFrame.GetInvocationList())
            {
                try
                {
                    hook();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        private static void Broadcast(string message)
        {
            Broadcast(message, null, true);
        }

        private static void Broadcast(string message, object argument, bool startedOnly)
        {
            foreach (MonoBehaviour mb in EngineScene.behaviours.ToArray())
            {
                if (mb.enabledSent && !mb.isDestroyed && (mb.started || !startedOnly))
                {
                    EngineMessages.Send(mb, message, argument);
                }
            }
        }

        private static void TickEngineComponents(float deltaTime)
        {
            foreach (Component c in EngineScene.engineComponents.ToArray())
            {
                if (c is ITicking ticking && !c.isDestroyed && !c.owner.isDestroyed && c.owner.activeInHierarchy)
                {
                    ticking.Tick(deltaTime);
                }
            }
        }
    }
}
