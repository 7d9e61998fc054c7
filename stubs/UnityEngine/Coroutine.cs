// Stand-in for Unity's engine (coroutines and yield instructions), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the objects a coroutine may yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine after the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes the coroutine at the end of the frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine after the next FixedUpdate step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Routine,
        }

        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Wait wait;
        internal int yieldFrame;
        internal float resumeTime;
        internal int resumeFixedStep;
        internal Coroutine awaited;

        internal Coroutine()
        {
        }
    }

    /// <summary>Steps coroutines: at start, then at the phases of the frame loop they wait for.</summary>
    internal static class CoroutineRunner
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        /// <summary>
        /// This starts even when the owner's object is inactive. Unity logs an error and does not
        /// start the coroutine.
        /// </summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.root = routine;
            if (routine == null)
            {
                c.finished = true;
                return c;
            }
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.finished = true;
            c.stack.Clear();
            running.Remove(c);
            if (c.owner != null)
            {
                c.owner.coroutines.Remove(c);
            }
        }

        internal static void StopAll()
        {
            foreach (Coroutine c in running.ToArray())
            {
                Finish(c);
            }
        }

        /// <summary>Resumes, in start order, every coroutine whose wait is over at this phase.</summary>
        internal static void Resume(EngineLoop.Phase phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.finished && Ready(c, phase))
                {
                    Advance(c);
                }
            }
        }

        private static bool Ready(Coroutine c, EngineLoop.Phase phase)
        {
            switch (c.wait)
            {
                case Coroutine.Wait.NextFrame:
                    return phase == EngineLoop.Phase.Coroutines && Time.frameCount > c.yieldFrame;
                case Coroutine.Wait.Seconds:
                    return phase == EngineLoop.Phase.Coroutines && Time.frameCount > c.yieldFrame && Time.time >= c.resumeTime;
                case Coroutine.Wait.EndOfFrame:
                    return phase == EngineLoop.Phase.EndOfFrame && Time.frameCount >= c.yieldFrame;
                case Coroutine.Wait.FixedUpdate:
                    return phase == EngineLoop.Phase.AfterFixedUpdate && EngineLoop.FixedStepCount >= c.resumeFixedStep;
                case Coroutine.Wait.Routine:
                    return phase == EngineLoop.Phase.Coroutines && c.awaited.finished;
            }
            return false;
        }

        /// <summary>Coroutines waiting for one that has run to its end go on at once.</summary>
        private static void ResumeWaitersOn(Coroutine done)
        {
            foreach (Coroutine waiting in running.ToArray())
            {
                if (!waiting.finished && waiting.wait == Coroutine.Wait.Routine && waiting.awaited == done)
                {
                    Advance(waiting);
                }
            }
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(c);
                    EngineLoop.ReportException(e);
                    return;
                }
                if (c.finished)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        ResumeWaitersOn(c);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                c.yieldFrame = Time.frameCount;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (yielded is WaitForSeconds seconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.resumeTime = Time.time + seconds.seconds;
                }
                else if (yielded is WaitForEndOfFrame)
                {
                    c.wait = Coroutine.Wait.EndOfFrame;
                    bool beforeEndOfFrame = EngineLoop.CurrentPhase != EngineLoop.Phase.Idle
                        && EngineLoop.CurrentPhase != EngineLoop.Phase.EndOfFrame;
                    c.yieldFrame = beforeEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                }
                else if (yielded is WaitForFixedUpdate)
                {
                    c.wait = Coroutine.Wait.FixedUpdate;
                    c.resumeFixedStep = EngineLoop.FixedStepCount + 1;
                }
                else if (yielded is Coroutine awaited)
                {
                    c.wait = Coroutine.Wait.Routine;
                    c.awaited = awaited;
                }
                else
                {
                    c.wait = Coroutine.Wait.NextFrame;
                }
                return;
            }
        }
    }
}
